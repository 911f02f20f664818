/*
 * Handles item events on the costed bill of materials selection form. A choose-from-list pick
 * copies the chosen item code and revision into the form's ItemCode and RevCode user data sources,
 * which are the only state shared between the handlers. Pressing button "1" reads those two values
 * back and resolves a BOM code from them. It then checks that the data layer is initialized and
 * that a connection can be opened, and only after that builds a CostedBillOfMaterialsGuiManager to
 * open the costing form. Button "2" closes the form, and the COM objects fetched along the way are
 * released in finally blocks, innermost first.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedBillOfMaterialsSelectionCriteria
{
    /// <summary>
    /// Event handler for the Costed Bill of Materials Selection Criteria Screen
    /// </summary>
    [EnableEvent("DORBEFEN_CostedBomSC")]
    class CostedBillOfMaterialsSelectionCriteriaEventHandler : ApplicationItemEvent
    {       
        /// <summary>
        /// Reacts only to the "CFL_ItemCodes" list; picks from any other list fall through to the
        /// form release without touching the data sources.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var cflEvent = itemEvent.CFL_Event;
                if (cflEvent.ChooseFromListUID == "CFL_ItemCodes")
                {
                    try
                    {
                        // A cancelled or empty choose-from-list gives no selection, so the data
                        // sources keep their previous values.
                        if (cflEvent.SelectedObjects != null)
                        {
                            var selectedObjects = cflEvent.SelectedObjects;
                            var selectedItem = selectedObjects.Rows;
                            try
                            {
                                if (selectedItem.Count > 0)
                                {
                                    // Only row 0 is read; if several rows were selected, the rest
                                    // are ignored, so the item code and revision always come from
                                    // the same row.
                                    var itemCode = selectedObjects.GetValue("U_ItemCode", 0).ToString();
                                    var revCode = selectedObjects.GetValue("U_Revision", 0).ToString();

                                    var dataSources = form.DataSources;
                                    var userDataSources = dataSources.UserDataSources;
                                    var itemCodeDataSource = userDataSources.Item("ItemCode");
                                    var revCodeDataSource = userDataSources.Item("RevCode");
                                    try
                                    {
                                        itemCodeDataSource.ValueEx = itemCode;
                                        revCodeDataSource.ValueEx = revCode;
                                    }
                                    finally
                                    {
                                        // Released in the reverse order of acquisition, from the
                                        // single data source up to the DataSources collection.
                                        Memory.ReleaseComObject(revCodeDataSource);
                                        Memory.ReleaseComObject(itemCodeDataSource);
                                        Memory.ReleaseComObject(userDataSources);
                                        Memory.ReleaseComObject(dataSources);
                                    }
                                }
                            }
                            finally
                            {
                                Memory.ReleaseComObject(selectedItem);
                                Memory.ReleaseComObject(selectedObjects);
                            }
                        }
                    }
                    finally { Memory.ReleaseComObject(cflEvent); }
                }
            }
            catch (Exception ex)
            {
                // Any failure in the nested blocks ends up here after their finally blocks have
                // released their objects; the form itself is still released below.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally { Memory.ReleaseComObject(form); }
        }



        /// <summary>
        /// Runs before the default action, so SetBubbleEvent(false) on the validation paths cancels
        /// the press. Item UIDs other than "1" and "2" do nothing apart from releasing the form.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "2")
                {
                    // The return still passes through the outer finally, so the form reference is
                    // released after Close.
                    form.Close();
                    return;
                }
                else if (itemEvent.ItemUID == "1")
                {
                    var itemCode = GetItemCode(form);
                    var revisionCode = GetRevisionCode(form);

                    // Item code is checked first; an empty revision is not reported separately
                    // here but makes GetBomCode return empty, which shows the no-BOM message
                    // instead.
                    if (string.IsNullOrEmpty(itemCode))
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_CostedBomSelectionCriteria_ItemIsNotSelected");
                        SetBubbleEvent(false);
                        return;
                    }
                    var bomCode = GetBomCode(itemCode, revisionCode);
                    if (string.IsNullOrEmpty(bomCode))
                    {
                        StatusBarTools.DisplayMessage("CostedBillOfMaterials_SelectedItemDoesNotHaveABomStructureForItsDefaultRevision");
                        SetBubbleEvent(false);
                        return;
                    }


                    // Any exception from GetLayerState or GetConnection is swallowed by the bare
                    // catch below and shown as the same configuration messages, with the press
                    // cancelled.
                    try
                    {
                        // Costing needs an initialized data layer, so the view is not opened
                        // without it; this branch cancels the event after the errors are shown.
                        if (DataLayer.GetLayerState("") != DataLayerState.Initialized)
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                            SetBubbleEvent(false);
                            return;
                        }
                        // The connection is opened only to prove one can be obtained; the finally
                        // closes and disposes it at once, so nothing later uses it.
                        var dp = DataLayer.GetConnection("");
                        try
                        {
                            if (dp == null)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                SetBubbleEvent(false);
                                return;
                            }
                        }
                        finally { if (dp != null) { dp.Close(); dp.Dispose(); } }

                    }
                    catch 
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                        SetBubbleEvent(false);
                        return;
                    }

                    // SetBubbleEvent is not called on this path, so the press is not cancelled
                    // whether InitializeForm succeeds or throws; a thrown error is only registered
                    // and displayed.
                    var gm = new CostedBillOfMaterialsGuiManager("", bomCode, "000");
                    try
                    {                        
                        gm.InitializeForm();                        
                        return;
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                        return;
                    }                    
                }
            }
            finally { Memory.ReleaseComObject(form); }            
        }



        /// <summary>
        /// Returns empty without a lookup when either code is missing, e.g. item "A" with revision
        /// "" gives "" and the caller treats it as having no BOM.
        /// </summary>
        private string GetBomCode(string itemCode, string revisionCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revisionCode)) { return string.Empty; }
            return ItemUtils.Technology.GetBomCode(string.Empty, itemCode, revisionCode);
        }

        /// <summary>
        /// Reads the value the choose-from-list handler stored; the form is owned and released by
        /// the caller, so only the objects fetched here are released.
        /// </summary>
        private string GetItemCode(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var itemCode = userDataSources.Item("ItemCode");
            try
            {
                return itemCode.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(itemCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Same pattern as GetItemCode for the "RevCode" data source; the string is returned before
        /// the finally releases the COM objects.
        /// </summary>
        private string GetRevisionCode(SAPbouiCOM.Form form)
        {
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var revCode = userDataSources.Item("RevCode");
            try
            {
                return revCode.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(revCode);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
            }
        }

        /// <summary>
        /// Limits this handler to events from forms of type "DORBEFEN_CostedBomSC", the same value
        /// used in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CostedBomSC";
        }
    }
}
