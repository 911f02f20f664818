/*
 * Fills the routing combo box on the costed bill of materials form and writes item, revision,
 * batch size and routing values into the form's user data sources. InitializeRoutings empties the
 * combo and reloads it with the routings for the current bill of materials. In static mode it
 * narrows the list to a single routing, and it hides the combo when the list is empty or the mode
 * is dynamic. RefreshRoutings reruns that step and then applies the default routing, while
 * GetCalculationType reads the mode from the "CalcType" user data source. COM objects fetched from
 * the form are released in finally blocks.
 */
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data.Validation;
using CylaLia.ProcessForce.API.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials;
using CylaLia.Core.DI.Database.SystemDataStructures;
using CylaLia.Core.DI.Tools;
using System.Windows;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
   internal partial class CostedBillOfMaterialsGuiManager
    {
        public void RefreshRoutings(Form form)
        {
            // InitializeRoutings already sets RtgCode to the first listed routing; the default
            // routing found here overwrites it, so a non-empty default takes precedence over list
            // order.
            InitializeRoutings(form);
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            try
            {
                var defRtg = CostedBillOfMaterialsDataManager.GetDefaultRouting(Token, DataManager.BillOfMaterialsCode);
                if (!string.IsNullOrEmpty(defRtg))
                    SetUserDataSource("RtgCode", defRtg, uds);
            }
            finally
            {
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
        }
        /// <summary>
        /// Same as the form overload, but works on the manager's own Form property.
        /// </summary>
        void InitializeRoutings()
        {
            InitializeRoutings(Form);
        }

        /// <summary>
        /// The stored code is used by InitializeRoutings to look up the item costing code and by
        /// InitializeUserDataSources for the batch size and "CstCatCode", so it should be set
        /// before either runs.
        /// </summary>
        internal void SetCostCategory(string selectedCostCategory)
        {
            CostCategoryCode = selectedCostCategory;
        }

        public void InitializeRoutings(Form form)
        {
            var items = form.Items;
            var routingLbl = items.Item("RoutingLbl");
            var routingItem = items.Item("RoutingCmb");
            var routingCmb = routingItem.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues validValues = routingCmb.ValidValues;
            try
            {                
                routingCmb.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // Removes entries from the last index downward, because removing by index from the
                // front shifts the later entries and would skip every second one.
                for (int iRecord = validValues.Count - 1; iRecord >= 0; iRecord--)
                    validValues.Remove(iRecord, SAPbouiCOM.BoSearchKey.psk_Index);
                Dictionary<string, string> routings = CostedBillOfMaterialsDataManager.GetRoutings(Token, DataManager.BillOfMaterialsCode);                
                var calculationType = GetCalculationType(form);
                // In static mode the list is cut to one routing. If the item costing table has
                // exactly one row with line level "0" and type "RTG", that row's routing is used.
                // Otherwise the first routing of the loaded data is used, and if there is none the
                // full list is kept.
                if (calculationType == CalculationType.Static)
                {
                    if (DataManager.Data != null)
                    {
                        string ic =  API.Tools.ItemUtils.GetItemCostingCode(Token, DataManager.Data.ItemCode, DataManager.Data.RevisionCode, CostCategoryCode);
                        var qm = new CylaLia.Core.DI.Database.QueryManager();
                        qm.SimpleTableName = "@DORBEFEN_ITC7";
                        qm.SimpleReultFields = new string[] { "U_RtgCode" };
                        qm.SimpleWhereFields = new string[] { "Code", "U_LineLevel", "U_LineType" };
                        using (var wynik = qm.ExecuteSimpleParameters(Token, ic, "0", "RTG"))
                        {
                            // Only exactly one matching row counts; zero or several rows fall
                            // through to the loaded data's routings.
                            if (wynik.RecordCount == 1)
                            {
                                routings.Clear();
                                var rtg = wynik.Fields.Item("U_RtgCode").Value;
                                routings.Add(rtg, rtg);
                            }
                            else
                            {
                                if (DataManager.Data.Routings != null && DataManager.Data.Routings.Any())
                                {
                                    routings.Clear();
                                    var rtg = DataManager.Data.Routings.First().RoutingCode;
                                    routings.Add(rtg, rtg);
                                }
                            }
                        }
                    }
                }
                // With no routings, focus moves to the revision combo and the routing label and
                // combo are hidden. Any exception from activating the revision combo is swallowed,
                // so the hiding still runs.
                if (routings.Count == 0)
                {
                    var costGrp = items.Item("RevCodeCmb");
                    var rev = costGrp.Specific as SAPbouiCOM.ComboBox;
                    try
                    {
                        rev.Active = true;
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(rev);
                        Memory.ReleaseComObject(costGrp);
                    }

                    routingLbl.Visible = false;
                    routingItem.Visible = false;
                }
                else
                {
                    // Non-empty case: the combo gets the routing list, and the user data source
                    // defaults to its first key, which in static mode is the only entry.
                    LoadValidValues(validValues, routings);
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    try
                    {
                        SetUserDataSource("RtgCode", routings.First().Key, uds);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }
                    // In dynamic mode the values and RtgCode are still loaded, but the combo stays
                    // hidden.
                    if (calculationType == CalculationType.Static)
                    {
                        routingLbl.Visible = true;
                        routingItem.Visible = true;
                    }
                    else
                    {
                        routingLbl.Visible = false;
                        routingItem.Visible = false;
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(routingCmb);
                Memory.ReleaseComObject(routingItem);
                Memory.ReleaseComObject(routingLbl);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// An empty value counts as Dynamic. Otherwise the value is compared with the first letter
        /// of the enum name, "D": "D" gives Dynamic, and anything else, such as "S", gives Static.
        /// </summary>
        CalculationType GetCalculationType(SAPbouiCOM.Form form)
        {
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var calcUds = uds.Item("CalcType");
            try
            {
                var calcType = calcUds.ValueEx;
                if (string.IsNullOrEmpty(calcType))
                    return CalculationType.Dynamic;
                return calcType == CalculationType.Dynamic.ToString().First().ToString() ? CalculationType.Dynamic : CalculationType.Static;
            }
            finally
            {
                Memory.ReleaseComObject(calcUds);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }
        }
        /// <summary>
        /// Copies the loaded data's item, revision, cost category, warehouse and batch size into
        /// user data sources. The batch size is looked up with a dynamic flag taken from CalcType
        /// equal to "D". It is formatted with the invariant culture and written to both "BatchSize"
        /// and "OrgBtcSize". The routing starts as the bill of materials default and is replaced by
        /// the first routing of the data when HasRoutings is set and the list is non-empty.
        /// </summary>
        void InitializeUserDataSources()
        {
            var ds = Form.DataSources;
            var uds = ds.UserDataSources;
            var calcUds = uds.Item("CalcType");
            try
            {
                var batchSize = GetBatchSize(DataManager.Data.ItemCode, DataManager.Data.RevisionCode, CostCategoryCode, calcUds.ValueEx == CalculationType.Dynamic.ToString().First().ToString()).ToString(System.Globalization.CultureInfo.InvariantCulture);
                SetUserDataSource("ItemCode", DataManager.Data.ItemCode, uds);
                SetUserDataSource("ItemName", DataManager.Data.ItemName, uds);
                SetUserDataSource("RevCode", DataManager.Data.RevisionCode, uds);
                SetUserDataSource("CstCatCode", CostCategoryCode, uds);
                SetUserDataSource("WhsCode", DataManager.Data.WarehouseCode, uds);
                SetUserDataSource("BatchSize", batchSize, uds);
                SetUserDataSource("OrgBtcSize", batchSize, uds);
                var defRtg = CostedBillOfMaterialsDataManager.GetDefaultRouting(Token, DataManager.BillOfMaterialsCode);
                if (DataManager.Data != null)
                {
                    if (DataManager.Data.HasRoutings && DataManager.Data.Routings != null && DataManager.Data.Routings.Any())
                    {
                        defRtg = DataManager.Data.Routings.First().RoutingCode;
                    }
                }
                // An empty routing is never written, so RtgCode keeps its earlier value in that
                // case.
                if (!string.IsNullOrEmpty(defRtg))
                    SetUserDataSource("RtgCode", defRtg, uds);
            }
            finally
            {
                Memory.ReleaseComObject(calcUds);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(ds);
            }

        }

        /// <summary>
        /// For measure, percent, price, quantity, rate and sum data sources, commas become dots
        /// before assignment. For example, "12,5" is stored as "12.5", which matches the
        /// invariant-culture text produced for the batch size. Other types get the value unchanged.
        /// </summary>
        void SetUserDataSource(string id, string value, UserDataSources udss)
        {
            var uds = udss.Item(id);
            try
            {
                if(uds.DataType == BoDataType.dt_MEASURE || uds.DataType == BoDataType.dt_PERCENT || uds.DataType == BoDataType.dt_PRICE || uds.DataType == BoDataType.dt_QUANTITY || uds.DataType == BoDataType.dt_RATE || uds.DataType == BoDataType.dt_SUM)
                {
                    uds.ValueEx = value.Replace(",", ".");
                }
                else
                {
                    uds.ValueEx = value;
                }
            }
            finally
            {
                Memory.ReleaseComObject(uds);
            }
        }
    }
}
