/*
 * Drives the selection criteria form that opens a costed bill of materials. A choose-from-list
 * pick stores the item code in the "ItemCode" user data source. Pressing item "1" checks that an
 * item is chosen and that its default revision has a BOM code. When dynamic costing is enabled, it
 * also checks that the data layer is initialized and can return a connection. Only after those
 * checks does it start CostedBillOfMaterialsGuiManager for that BOM code. Each failed check shows
 * a status bar message and cancels the press. Pressing item "2" closes the form.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Queries.CostedBillOfMaterials;
using CylaLia.ProcessForce.UI.Forms.Custom.CostedBillOfMaterials;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using System.Data.Common;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    [EnableEvent("DORBEFEN_CostedBomSC")]
    internal class CostedBillOfMaterialsSelectionCriteriaEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var oCFL_Event = itemEvent.CFL_Event;
                // Lists other than "CFL_ItemCodes" are ignored. The early return still passes
                // through the outer finally, which releases the form.
                if (oCFL_Event.ChooseFromListUID != "CFL_ItemCodes") return;
                try
                {
                    if (oCFL_Event.SelectedObjects != null)
                    {
                        var dt = oCFL_Event.SelectedObjects;
                        var rows = dt.Rows;
                        try
                        {
                            // A null or empty selection leaves the stored item code unchanged.
                            if (rows.Count > 0)
                            {

                                // Only the first selected row is used. If several rows are chosen,
                                // the rest are ignored.
                                var itemCode = dt.GetValue("U_ItemCode", 0).ToString();

                                var form_dataSource = form.DataSources;
                                var udsDataSources = form_dataSource.UserDataSources;
                                var userDataSource = udsDataSources.Item("ItemCode");
                                try
                                {
                                    userDataSource.ValueEx = itemCode;
                                }
                                finally { userDataSource.ReleaseComObject(); udsDataSources.ReleaseComObject(); form_dataSource.ReleaseComObject(); }
                            }
                        }
                        finally { rows.ReleaseComObject(); dt.ReleaseComObject(); }
                    }
                }
                finally
                {
                    oCFL_Event.ReleaseComObject();
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "2")
                {
                    form.Close();
                }
                else if (itemEvent.ItemUID == "1")
                {
                    // Reads the value that OnChooseFromListAfter wrote into "ItemCode". It is
                    // empty until an item has been picked.
                    var itemCode = GetItemCode(form);
                    if (String.IsNullOrEmpty(itemCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostedBomSelectionCriteria_ItemIsNotSelected");
                        SetBubbleEvent(false);
                        return;
                    }

                    // The result is an empty string when the item's default revision has no BOM
                    // row. The code then stops with its own message.
                    var bomCode = GetBomCode(itemCode);
                    if (String.IsNullOrEmpty(bomCode))
                    {
                        StatusBarTools.DisplayMessage("CostedBillOfMaterials_SelectedItemDoesNotHaveABomStructureForItsDefaultRevision");
                        SetBubbleEvent(false);
                        return;
                    }

                    // Without dynamic costing, the connection checks are skipped and the flow goes
                    // straight to the GUI manager.
                    if (DynamicCostingDataManager.IsDynamicCostingEnabled())
                    {
                        try
                        {
                            // Any state other than Initialized stops here. It shows the two
                            // configuration messages plus a data-layer message.
                            var dataLayerState = DataLayer.GetLayerState();
                            if (dataLayerState != DataLayerState.Initialized)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                // As with the other failure paths, this return cancels the
                                // default action.
                                SetBubbleEvent(false);
                                return;
                            }
                            // The connection is opened only to prove that one can be obtained. The
                            // using block disposes of it at once.
                            using (DbConnection conn = DataLayer.GetConnection())
                            {
                                if (conn == null)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                    SetBubbleEvent(false);
                                    return;
                                }
                            }
                        }
                        catch
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            SetBubbleEvent(false);
                            return;
                        }
                    }

                    // On success the bubble flag is left alone, so the press goes on. A failure
                    // inside InitializeForm is logged and shown but does not cancel the press.
                    var costedBillOfMaterialsGuiManager = new CostedBillOfMaterialsGuiManager(costingSheetCode: bomCode);
                    try
                    {
                        costedBillOfMaterialsGuiManager.InitializeForm();
                    }
                    catch(Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }
            }
            finally
            {
                form.ReleaseComObject();
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CostedBomSC";
        }

        /// <summary>
        /// Returns the "Code" field of the first record for the item's default revision, or an
        /// empty string when no record exists. The recordset is disposed by the using block.
        /// </summary>
        private string GetBomCode(string itemCode)
        {
            var queries = new CostedBillOfMaterialsQueries();
            using (var recordset = queries.GetBomCodeForDefaultItemRevision(itemCode: itemCode))
            {
                if (recordset.RecordCount == 0)
                    return String.Empty;

                return recordset.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Reads "ItemCode" and releases each COM wrapper in the finally, after the value has been
        /// read.
        /// </summary>
        private string GetItemCode(Form form)
        {
            var form_dataSource = form.DataSources;
            var udsDataSources = form_dataSource.UserDataSources;
            var userDataSource = udsDataSources.Item("ItemCode");
            try
            {
                return userDataSource.ValueEx;
            }
            finally
            {
                userDataSource.ReleaseComObject();
                udsDataSources.ReleaseComObject();
                form_dataSource.ReleaseComObject();
            }
        }
    }
}
