/*
 * Handles item events on the MRP selection-criteria form. The order-type combo shows or hides the
 * vendor filter controls, and choose-from-list picks copy item or vendor codes into user data
 * sources. Pressing item "1" reads all criteria into a dictionary, asks
 * OrderRecommendationDataTransferer for matching recommendations, and opens a recommendation form
 * filled with them. HandleEvent limits the handler to forms whose FormTypeEx is
 * "DORBEFEN_MrpSelCrt". COM objects taken from the form are released in finally blocks, mostly in
 * the reverse of the order they were obtained.
 */
using System;
using System.Collections.Generic;

using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Interfaces;
using CylaLia.Core.Documents;
using CylaLia.Core.DependencyInjection.Forms;
using CylaLia.Core.Preconditions;
using CylaLia.Core.Preconditions.Preconditions;
using CylaLia.Core.UI.UDO;
using CylaLia.Core.Fills;
using CylaLia.Core.ChooseFromList;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.MRP.SelectionCriteria;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.Tools.Validators;
using System.Data;
using CylaLia.Core.UI.Themes;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.SelectionCriteria
{
    [EnableEvent("DORBEFEN_MrpSelCrt")]
    class MrpSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        public MrpSelectionCriteriaEventHandler()
        {
        }

        #region SBO events
        /// <summary>
        /// Only the order-type combo is handled; selections in other combos are ignored.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "OrdTypeCmb")
            {
                var form = itemEvent.CurrentForm;
                var dataSource = form.DataSources;
                var uds = dataSource.UserDataSources;
                var orderType = uds.Item("OrderType");

                try
                {
                    // The value is read from the "OrderType" user data source, not from the combo
                    // item. "DORBEFEN_ManufacOrd" or "1250000001" gives visible = false and hides
                    // the vendor filters. Any other value, including an empty one, shows them.
                    bool visible = !(orderType.ValueEx == "DORBEFEN_ManufacOrd" || orderType.ValueEx == "1250000001");

                    SetControls(form, visible);
                }
                finally
                {
                    Memory.ReleaseComObject(orderType);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Gives all eight vendor-filter items the same visibility, so the labels and their inputs
        /// can't get out of step. The caller owns the form and releases it.
        /// </summary>
        private void SetControls(Form form, bool visible)
        {
            var items = form.Items;
            var vendLbl = items.Item("VendorsLbl");
            var vcLbl = items.Item("VenCodeLbl");
            var vfLbl = items.Item("VenFromLbl");
            var vfTbx = items.Item("VenFromTbx");
            var vtLbl = items.Item("VenToLbl");
            var vtTbx = items.Item("VenToTbx");
            var vgLbl = items.Item("VenGrpLbl");
            var vgCmb = items.Item("VenGrpCmb");
            
            try
            {
                vendLbl.Visible = visible;
                vcLbl.Visible = visible;
                vfLbl.Visible = visible;
                vfTbx.Visible = visible;
                vtLbl.Visible = visible;
                vtTbx.Visible = visible;
                vgLbl.Visible = visible;
                vgCmb.Visible = visible;
            }
            finally
            {
                Memory.ReleaseComObject(vgCmb);
                Memory.ReleaseComObject(vgLbl);
                Memory.ReleaseComObject(vtTbx);
                Memory.ReleaseComObject(vtLbl);
                Memory.ReleaseComObject(vfTbx);
                Memory.ReleaseComObject(vfLbl);
                Memory.ReleaseComObject(vcLbl);
                Memory.ReleaseComObject(vendLbl);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Copies the code from the first selected row into the user data source that matches the
        /// list: ItemCode for the item lists and CardCode for the vendor lists.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var aForm = itemEvent.CurrentForm;
            var aEvent = itemEvent.CFL_Event;
            var aChooseDt = aEvent.SelectedObjects;

            try
            {

                // The null check skips the copy when the event carries no selection table.
                if (aChooseDt != null)
                {
                    var dataRows = aChooseDt.Rows;
                    try
                    {
                        // GetValue reads row 0 only, so an empty selection must be skipped. Extra
                        // selected rows are ignored.
                        if (dataRows.Count > 0)
                        {
                            string aValue = "";
                            switch (aEvent.ChooseFromListUID)
                            {
                                case "CFL_ItemFrom":
                                    // TrimEnd removes trailing padding from the code before it is
                                    // stored as a criterion.
                                    aValue = aChooseDt.GetValue("ItemCode", 0).ToString().TrimEnd();
                                    SetUserDataSource(aForm, "ItemFrom", aValue);
                                    break;
                                case "CFL_ItemTo":
                                    aValue = aChooseDt.GetValue("ItemCode", 0).ToString().TrimEnd();
                                    SetUserDataSource(aForm, "ItemTo", aValue);
                                    break; 
                                case "CFL_VendorFrom":
                                    aValue = aChooseDt.GetValue("CardCode", 0).ToString().TrimEnd();
                                    SetUserDataSource(aForm, "VendorFrom", aValue);
                                    break;
                                case "CFL_VendorTo":
                                    aValue = aChooseDt.GetValue("CardCode", 0).ToString().TrimEnd();
                                    SetUserDataSource(aForm, "VendorTo", aValue);
                                    break; 
                                // Lists with any other UID leave every data source unchanged.
                                default:
                                    break;
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataRows);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(aChooseDt);
                Memory.ReleaseComObject(aEvent);
                Memory.ReleaseComObject(aForm);
            }
        }

        /// <summary>
        /// Runs before the press on item "1" is processed, so the event can still be cancelled
        /// here.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1") //zatwierdź
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The criteria are copied out of the form first. The transferer and the new
                    // form then depend only on this dictionary.
                    var conditions = GetConditions(form);

                    // With no scenario, the method returns without cancelling the event. The press
                    // goes on normally and no recommendation form opens.
                    if (String.IsNullOrEmpty(conditions["Scenario"]))
                        return;

                    var transferer = new CylaLia.ProcessForce.Tools.DataTransferers.OrderRecommendationDataTransferer();

                    List<CylaLia.ProcessForce.Tools.DataTransferers.Mrp25Recommendation> recommendations = transferer.GetRecommendations(conditions);

                    // With no match, the event is cancelled so the selection form stays open for
                    // new criteria, and a message is shown by its resource key.
                    if (recommendations.Count == 0)
                    {
                        SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_Mrp25_ThereAreNoRecommendationsThatMatchesGivenCriteria");

                        return;
                    }

                    // The recommendation form is loaded only after matches exist. The transferer
                    // then fills it with the same conditions and list it used, and the press is
                    // not cancelled.
                    Form recommendationForm = FormDispatcher.Dispatch("OrderRecommendationFormInitValue").LoadForm();

                    transferer.TransferData(recommendationForm, conditions, recommendations);
                }

                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }

        }


        #endregion

        #region Data

        /// <summary>
        /// Writes the value through ValueEx on the named user data source. The form is left for the
        /// caller to release.
        /// </summary>
        private void SetUserDataSource(Form form, string udsId, string value)
        {
            var dataSource = form.DataSources;
            var uds = dataSource.UserDataSources;
            var userDataSource = uds.Item(udsId);

            try
            {
                userDataSource.ValueEx = value;
            }
            finally
            {
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(dataSource);
            }
        }

        /// <summary>
        /// Takes a snapshot of the eight criteria as strings, each under the same key as its user
        /// data source ID. OnItemPressedBefore and the transferer look values up by these keys. An
        /// empty field gives an empty string, not a missing key.
        /// </summary>
        private Dictionary<string, string> GetConditions(Form form)
        {
            var dataSource = form.DataSources;
            var uds = dataSource.UserDataSources;
            var orderTypeUDS = uds.Item("OrderType");
            var scenarioUDS = uds.Item("Scenario");
            var itemFromUds = uds.Item("ItemFrom");
            var itemToUds = uds.Item("ItemTo");
            var itemGrpUds = uds.Item("ItemGrp");
            var vendorFromUds = uds.Item("VendorFrom");
            var vendorToUds = uds.Item("VendorTo");
            var vendorGrpUds = uds.Item("VendorGrp");

            try
            {
                // The initial capacity of 1 is only a hint; the dictionary grows to hold all eight
                // entries.
                var conditions = new Dictionary<string, string>(1)
                {
                    { "OrderType", orderTypeUDS.ValueEx },
                    { "Scenario", scenarioUDS.ValueEx },
                    { "ItemFrom", itemFromUds.ValueEx },
                    { "ItemTo", itemToUds.ValueEx },
                    { "ItemGrp", itemGrpUds.ValueEx },
                    { "VendorFrom", vendorFromUds.ValueEx },
                    { "VendorTo", vendorToUds.ValueEx },
                    { "VendorGrp", vendorGrpUds.ValueEx},
                };

                // The finally block still runs after this return. This is safe because the ValueEx
                // strings were already copied into the dictionary before the data sources are
                // released.
                return conditions;
            }
            finally
            {
                Memory.ReleaseComObject(vendorGrpUds);
                Memory.ReleaseComObject(vendorToUds);
                Memory.ReleaseComObject(vendorFromUds);
                Memory.ReleaseComObject(itemGrpUds);
                Memory.ReleaseComObject(itemToUds);
                Memory.ReleaseComObject(itemFromUds);
                Memory.ReleaseComObject(scenarioUDS);
                Memory.ReleaseComObject(orderTypeUDS);
                Memory.ReleaseComObject(uds);
                Memory.ReleaseComObject(dataSource);
            }
        }
        #endregion Data

        #region Others

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the selection-criteria form type, so the overrides above never
            // run for other forms.
            return itemEvent.FormTypeEx == "DORBEFEN_MrpSelCrt";
        }

        #endregion Others
    }
}
