/*
 * Drives the costs-comparison form's item events. Choose-from-list handlers narrow the routing
 * list to the routings found for the current item and revision, and copy picked BOM, cost-category
 * or routing values into the form. The Refresh button checks that the header and data layer are
 * ready, then rolls up costs for each example batch-size row. Link buttons open the related master
 * data forms. Most handlers follow one pattern: build a fresh costs-comparison document from the
 * factory, load it from the form, change it, and write it back with LoadToForm. The COM objects
 * they take are released in finally blocks, inner ones first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Validation;
using CylaLia.Licensing.UI.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Authorization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Data;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.Core.DI.Database.Connections;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The same form type string is tested in HandleEvent, which decides whether an event reaches
    /// these handlers.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    class CostsComparisonEventHandler : ApplicationItemEvent
    {
        public CostsComparisonEventHandler()
        {
            // OnValidateAfter reads this list, so a changed value in any of these five items
            // causes a reload round trip through the document.
            ControlsToValidate = new List<string>(1);
            ControlsToValidate.Add("ItmCodeTbx");
            ControlsToValidate.Add("RevCodeTbx");
            ControlsToValidate.Add("CostCatTbx");
            ControlsToValidate.Add("RtgCodeTbx");
            ControlsToValidate.Add("DORBEFEN_CMP1");
        }

        /// <summary>
        /// This runs before the choose-from-list opens, and only the routing list is handled. Its
        /// conditions are rebuilt on every opening, so the offered routings follow whatever item
        /// and revision the form holds at that moment.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;

            try
            {
                if (cflEvent.ChooseFromListUID == "CFL_Routings")
                {
                    ICostsComparison document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                    ((UIUDOBean)document).LoadFromForm(form);

                    // GetRoutings also returns an empty list when the item or revision code is
                    // blank, so a missing header value ends in the same message as having no
                    // routings.
                    List<string> routings = GetRoutings(document.U_ItemCode, document.U_RevisionCode);

                    if (routings.Count == 0)
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonThereAreNoRoutingsOrTheDataIsInsufficientMessage");
                        // Cancelling the event keeps the list from opening, because it would have
                        // nothing valid to show.
                        SetBubbleEvent(false);
                    }
                    else
                    {
                        var cflCollection = form.ChooseFromLists;
                        var cfl = cflCollection.Item("CFL_Routings");

                        try
                        {
                            // Reaching here needs at least one routing, so GetRoutingConditions
                            // never builds an empty condition set.
                            cfl.SetConditions(GetRoutingConditions(routings));
                        }
                        finally
                        {
                            Memory.ReleaseComObject(cfl);
                            Memory.ReleaseComObject(cflCollection);
                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only the first selected row (index 0) is read, whichever list was used. A null selection
        /// or an empty one leaves the form untouched. In Find mode no values are pushed, so the
        /// user's search entries stay as typed.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;

            var selectedObjects = cflEvent.SelectedObjects;

            try
            {
                if (selectedObjects == null)
                {
                    return;
                }

                var rows = selectedObjects.Rows;

                try
                {
                    if (rows.Count <= 0)
                    {
                        return;
                    }

                    var form = itemEvent.CurrentForm;

                    try
                    {
                        if (cflEvent.ChooseFromListUID == "CFL_BillOfMaterials")
                        {
                            if (form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                ICostsComparison document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                                ((UIUDOBean)document).LoadFromForm(form);

                                // The BOM list supplies the item and revision fields under
                                // different names (U_ItemCode and U_Revision) from the ones on the
                                // document.
                                document.U_ItemCode = selectedObjects.GetValue("U_ItemCode", 0);
                                document.U_RevisionCode = selectedObjects.GetValue("U_Revision", 0);
                                // The routing choices come from the item and revision, so a
                                // routing picked for the earlier BOM is cleared.
                                document.U_RoutingCode = "";

                                double batchSize = selectedObjects.GetValue("U_BatchSize", 0);
                                // A BOM batch size of 0 is replaced with 1. For example, a BOM
                                // with U_BatchSize 0 gives a default row of 1, while 25 stays 25.
                                SetDefaultBatchSize(document, batchSize == 0 ? 1 : batchSize);
                                // Totals that were rolled up for the earlier selection no longer
                                // apply and are zeroed before they reach the form.
                                ResetCosts(document);

                                ((UIUDOBean)document).LoadToForm(form);
                                // This runs after LoadToForm, so the batch-size matrix is set from
                                // the document that was just written.
                                CostsComparisonDataEventHandler.SetBatchSizeMatrix(form, document);

                                // In Add mode the form stays as it is. In OK mode it moves to
                                // Update so the changed values can be saved.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                        else if (cflEvent.ChooseFromListUID == "CFL_CostCategories")
                        {
                            if (form.Mode != BoFormMode.fm_FIND_MODE)
                            {
                                ICostsComparison document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                                ((UIUDOBean)document).LoadFromForm(form);
                                document.U_CostCategoryCode = selectedObjects.GetValue("U_CostCode", 0);
                                // A different cost category makes the stored totals stale, so they
                                // are cleared the same way as for a new BOM.
                                ResetCosts(document);

                                ((UIUDOBean)document).LoadToForm(form);

                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if ((cflEvent.ChooseFromListUID == "CFL_Routings" && form.Mode != BoFormMode.fm_FIND_MODE))
                        {
                            ICostsComparison document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                            ((UIUDOBean)document).LoadFromForm(form);
                            // Only the routing changes here. Item, revision and batch sizes keep
                            // their values, but the costs are still reset.
                            document.U_RoutingCode = selectedObjects.GetValue("U_RtgCode", 0);
                            ResetCosts(document);

                            ((UIUDOBean)document).LoadToForm(form);

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(cflEvent);
            }
        }

        /// <summary>
        /// The Refresh button and the three link buttons are handled here. Any exception thrown
        /// during that work is caught and shown through the exception handler, so the press does
        /// not fail unreported.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "RefreshBtn")
                {
                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                    ((UIUDOBean)document).LoadFromForm(form);

                    // The checks run in a fixed order: item, then revision, then cost category.
                    // Only the first missing value is reported.
                    if (string.IsNullOrEmpty(document.U_ItemCode))
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonItemCodeIsNotDefinedMessage");
                        return;
                    }
                    else if (string.IsNullOrEmpty(document.U_RevisionCode))
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonRevisionCodeIsNotDefinedMessage");
                        return;
                    }
                    else if (string.IsNullOrEmpty(document.U_CostCategoryCode))
                    {
                        StatusBarTools.DisplayMessage("CostsComparisonCostCategoryCodeIsNotDefinedMessage");
                        return;
                    }

                    try
                    {

                        // The connection below serves only as a probe. It is opened, checked for
                        // null and closed straight away, and the roll-up in RefreshCosts does not
                        // use it.
                        if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");

                            return;
                        }

                        var con = DataLayer.GetConnection("");


                        try
                        {
                            if (con == null)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                return;
                            }

                        }
                        finally
                        {
                            if (con != null)
                            {
                                con.Close();
                                con.Dispose();
                            }
                        }
                    }
                    catch
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        return;
                    }

                    StatusBarTools.DisplayMessage("CostsComparisonCostsRefreshingMessage");
                    // RefreshCosts works on the document's rows only, and the results reach the
                    // screen through the LoadToForm call that follows.
                    RefreshCosts(document);

                    ((UIUDOBean)document).LoadToForm(form);
                    StatusBarTools.DisplayMessage("CostsComparisonCostsWereRefreshedMessage");

                    // New totals on a saved record move it from OK to Update mode so they can be
                    // saved. Add and Update modes are left as they are.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                else if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    // The default link handling is cancelled first, so it never runs, even when no
                    // item code is set and nothing opens.
                    SetBubbleEvent(false);
                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                    ((UIUDOBean)document).LoadFromForm(form);

                    if (string.IsNullOrEmpty(document.U_ItemCode))
                    {
                        return;
                    }

                    // The item details form is keyed by its own Code, which GetItemDetailsCode
                    // looks up from the item code. It returns an empty string when no row matches.
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", GetItemDetailsCode(document.U_ItemCode), ObjectTypes.ItemDetails, false);
                }
                else if (itemEvent.ItemUID == "CostCatLnk")
                {
                    SetBubbleEvent(false);
                    // The cost categories form opens without a selected record.
                    FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm(null);
                }
                else if (itemEvent.ItemUID == "RtgCodeLnk")
                {
                    SetBubbleEvent(false);
                    var document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                    ((UIUDOBean)document).LoadFromForm(form);

                    if (string.IsNullOrEmpty(document.U_RoutingCode))
                    {
                        return;
                    }

                    // The routing form is keyed by the table's Code and not by U_RtgCode, so the
                    // value is translated first.
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", GetRoutingCode(document.U_RoutingCode), ObjectTypes.Routing, false);
                }

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The "Load" user data source acts as a counter of matrix loads to skip. While it is
        /// positive, each load is cancelled and the counter drops by one. For example, a value of 2
        /// blocks the next two loads, and the third goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var dataSource = form.DataSources;
            var userDataSources = dataSource.UserDataSources;
            var ds = userDataSources.Item("Load");

            try
            {
                // An empty or non-numeric value makes Convert throw. The empty catch swallows the
                // error and the load goes ahead.
                int value = Convert.ToInt32(ds.ValueEx);

                if (value > 0)
                {
                    SetBubbleEvent(false);
                    ds.ValueEx = (value - 1).ToString();
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// It reacts only to changed values in ControlsToValidate, and never in Find mode. The form
        /// is frozen while the document is loaded from the form and written back, so it redraws
        /// once after the round trip.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ControlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    ICostsComparison document = UdoFactoryClass.CreateDocument("", ObjectTypes.CostsComparison) as ICostsComparison;
                    ((UIUDOBean)document).LoadFromForm(form);
                    ((UIUDOBean)document).LoadToForm(form);

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = itemEvent.FormTypeEx == "DORBEFEN_CostsComp";

            return result;
        }

        /// <summary>
        /// The loop stops one row short of the end. With Count 4, rows 0 to 2 are zeroed and row 3
        /// is left as it is. An empty collection (Count 0) gives lastIndex -1, and the loop does
        /// not run.
        /// </summary>
        private void ResetCosts(ICostsComparison udo)
        {
            int lastIndex = udo.ExampleBatchSizes.Count - 1;

            for (int i = 0; i < lastIndex; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);
                udo.ExampleBatchSizes.U_TCMaterial = 0;
                udo.ExampleBatchSizes.U_TCResources = 0;
                udo.ExampleBatchSizes.U_TCFixOH = 0;
                udo.ExampleBatchSizes.U_TCVarOH = 0;
                udo.ExampleBatchSizes.U_TCTotal = 0;
            }
        }

        private void RefreshCosts(ICostsComparison udo)
        {
            // The document flag "Y" turns on the finished-goods batch-size mode for every row's
            // calculation. Any other value turns it off.
            bool useFGBatchSize = udo.U_UseFGBatchSize == "Y";
            int length = udo.ExampleBatchSizes.Count;

            // Like ResetCosts, this skips the last row. The row SetDefaultBatchSize adds is filled
            // on the last line before Add is called.
            for (int i = 0; i < length - 1; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);

                // A zero or negative batch size cannot be costed. Its totals are zeroed, and the
                // message names the 1-based row, so the first row is reported as 1.
                if (udo.ExampleBatchSizes.U_BatchSize <= 0)
                {
                    udo.ExampleBatchSizes.U_TCMaterial = 0;
                    udo.ExampleBatchSizes.U_TCResources = 0;
                    udo.ExampleBatchSizes.U_TCFixOH = 0;
                    udo.ExampleBatchSizes.U_TCVarOH = 0;
                    udo.ExampleBatchSizes.U_TCTotal = 0;

                    StatusBarTools.DisplayMessage("InvalidBatchSizeMessage", i + 1, udo.ExampleBatchSizes.U_BatchSize);
                }
                else
                {
                    // A new data manager is built for each row from the BOM code and cost
                    // category. The finally block disposes it again, and this also happens on the
                    // break path.
                    DynamicCostingDataManager dcdm = new DynamicCostingDataManager("", udo.DS_BillOfMaterialsCode, udo.U_CostCategoryCode, false);

                    try
                    {
                        if (!dcdm.Initialize(null))
                        {
                            StatusBarTools.DisplayErrorMessage("CostsComparisonRefreshFailedError");
                            // Breaking stops the whole refresh. Rows after the failing one keep
                            // their earlier totals, and rows already done keep their new ones.
                            break;
                        }

                        // The calculation uses standard coproduct handling, no scrap, and the
                        // row's batch size as a decimal.
                        dcdm.CalculateSingle(CoproductCalculationType.Standard, ScrapCalculationType.No, udo.U_CostCategoryCode, Convert.ToDecimal(udo.ExampleBatchSizes.U_BatchSize), useFGBatchSize);
                        // The result is looked up by the item/revision key and then the cost
                        // category, and the first rolled entry is used.
                        Rolled rolled = dcdm.Goods[DynamicCostingDataManager.GetItemKey(udo.U_ItemCode, udo.U_RevisionCode)].Costing[udo.U_CostCategoryCode].Rolled[0];

                        // The rolled totals are decimals and are converted to doubles to fit the
                        // row fields.
                        udo.ExampleBatchSizes.U_TCMaterial = Convert.ToDouble(rolled.TcMaterial);
                        udo.ExampleBatchSizes.U_TCResources = Convert.ToDouble(rolled.TcResources);
                        udo.ExampleBatchSizes.U_TCFixOH = Convert.ToDouble(rolled.TcFixedOverhead);
                        udo.ExampleBatchSizes.U_TCVarOH = Convert.ToDouble(rolled.TcVariableOverhead);
                        udo.ExampleBatchSizes.U_TCTotal = Convert.ToDouble(rolled.TcTotal);
                    }
                    finally
                    {
                        dcdm.Dispose();
                    }
                }
            }

        }

        /// <summary>
        /// Every row flagged "Y" gets the batch size, so if several rows are flagged, all of them
        /// change.
        /// </summary>
        private void SetDefaultBatchSize(ICostsComparison udo, double batchSize)
        {
            int length = udo.ExampleBatchSizes.Count;
            bool defaultRowExists = false;

            for (int i = 0; i < length; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);

                if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                {
                    defaultRowExists = true;
                    udo.ExampleBatchSizes.U_BatchSize = batchSize;
                }
            }

            if (!defaultRowExists)
            {
                udo.ExampleBatchSizes.SetCurrentLine(length - 1);
                udo.ExampleBatchSizes.U_IsDefault = "Y";
                udo.ExampleBatchSizes.U_BatchSize = batchSize;
                udo.ExampleBatchSizes.U_Description = Translation.GetTranslatedMessage("CostsComparisonDefaultBatchSizeValue");
                udo.ExampleBatchSizes.Add();
            }
        }
        
        /// <summary>
        /// The routing codes are read from the "RoutingCode" field by walking RecordCount rows with
        /// MoveNext. A blank item or revision code, or an empty result, gives an empty list.
        /// </summary>
        private List<string> GetRoutings(string itemCode, string revisionCode)
        {
            if (String.IsNullOrEmpty(itemCode) || String.IsNullOrEmpty(revisionCode))
            {
                return new List<string>(1);
            }

            using (var costsComparisonRoutingsDataBrowser = new CostingBaseQueries().GetCostsComparisonRoutings("", itemCode, revisionCode))
            {
                if (costsComparisonRoutingsDataBrowser.RecordCount == 0)
                {
                    return new List<string>(1);
                }

                List<string> routings = new List<string>(1);

                for (int i = 0; i < costsComparisonRoutingsDataBrowser.RecordCount; i++)
                {
                    routings.Add(costsComparisonRoutingsDataBrowser.Fields.Item("RoutingCode").Value);
                    costsComparisonRoutingsDataBrowser.MoveNext();
                }

                return routings;
            }
        }

        /// <summary>
        /// The condition set is made from a COM class id and fills one equality test on U_RtgCode
        /// for each routing, joined by OR. The first condition opens two brackets and the last
        /// closes two.
        /// </summary>
        private Conditions GetRoutingConditions(List<string> routings)
        {
            Conditions cons = (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));

            int length = routings.Count;

            for (int i = 0; i < length; i++)
            {
                Condition con = cons.Add();
                // With routings A and B, the result is ((U_RtgCode = A) OR (U_RtgCode = B)). A
                // single routing A gets both double brackets on one condition: ((U_RtgCode = A)).
                if (i == 0)
                {
                    con.BracketOpenNum = 2;
                }
                else
                {
                    con.BracketOpenNum = 1;
                }
                con.Alias = "U_RtgCode";
                con.Operation = BoConditionOperation.co_EQUAL;

                con.CondVal = routings[i];
                if (i == length - 1)
                {
                    con.BracketCloseNum = 2;
                }
                else
                {
                    con.BracketCloseNum = 1;
                    // The OR is set only on conditions that are followed by another one, so the
                    // last condition carries no relationship.
                    con.Relationship = BoConditionRelationship.cr_OR;

                }
            }

            return cons;
        }

        private string GetItemDetailsCode(string itemCode)
        {
            QueryManager queryManager = new QueryManager();

            queryManager.SimpleTableName = "@DORBEFEN_OIDT";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode" });

            using (var rowset = queryManager.ExecuteSimpleParameters("", itemCode))
            {
                if (rowset.RecordCount == 0)
                {
                    return "";
                }
                return rowset.Fields.Item("Code").Value;
            }
        }

        private string GetRoutingCode(string rtgCode)
        {
            QueryManager queryManager = new QueryManager();

            queryManager.SimpleTableName = "@DORBEFEN_ORTG";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_RtgCode" });

            using (var rowset = queryManager.ExecuteSimpleParameters("", rtgCode))
            {
                if (rowset.RecordCount == 0)
                {
                    return "";
                }
                return rowset.Fields.Item("Code").Value;
            }
        }
    }
}
