/*
 * Handles the add, update, delete and load data events of the resource costing form. Each handler
 * creates a resource costing document through the factory, fills it from the form, and then lets
 * the document validate the data or write it back to the form. A failed check or an exception
 * shows a status bar error, and SetBubbleEvent(false) then stops the action. Update spans two
 * events: the before handler keeps the form and document in tempForm and tempUdo, and the after
 * handler reloads that same document, so the before handler must run first. A "Load" user data
 * source is set to "0" before a load and to "1" at the end of an update.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    [Log(Level = LogLevel.Trace, EntryImportance = LogLevel.Trace, PersistentCallerOptions = LogCallerOptions.All)]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler() : base()
        {
        }

        #region Form Form Data Add

        /// <summary>
        /// Fills a fresh document from the form's current values and lets LoadToFormBeforeAdd check
        /// and prepare the add. A false result carries its reason in ErrorDescription, which goes
        /// to the status bar.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes it, and the finally
                // block unfreezes it on every path, including errors.
                form.Freeze(true);
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the "ORCTRscNm" user field once the add has gone through. Any exception,
                // such as the data source being absent, is swallowed so that a completed add is
                // never reported as failed.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception) { }
        }

        #endregion Form Form Data Add

        #region Form Form Data Update

        /// <summary>
        /// Stores the form and document in tempForm and tempUdo so the after-update handler can
        /// reload the same document. The form stays frozen across the two events and is unfrozen
        /// there, or here whenever the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // The confirmation only appears when the cost category is "000" and editing is
                // enabled. For example, with category "000" and the user choosing the second
                // button, Cancel, MessageBox returns 2. The form is then unfrozen and the update
                // is stopped before any validation runs. Any other category skips the prompt.
                if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty) && Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                {
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }
                
                // A failed check must unfreeze the form here, because the after handler that
                // normally unfreezes it will not run for a cancelled update.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                try
                {
                    // Unfreezing sits in its own try so that an error here cannot keep
                    // SetBubbleEvent(false) from running.
                    tempForm?.Freeze(false);
                }
                catch (Exception) { }
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Makes sure "Load" exists before the reload. The exception raised when it cannot
                // be added, for example because it is already there, is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            // Writes tempUdo, the document read before the update, back to the form. Both the
            // success and the error path unfreeze the form that the before handler left frozen.
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // "Load" is set to "1" after the reload attempt, even when that reload failed.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        #endregion Form Form Data Update

        #region Form Form Data Delete

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                ((UIUDOBean)udo).LoadFromForm(form);
                // CanDelete decides whether the delete goes ahead. Only when it is allowed is the
                // "ORCTRscNm" field cleared, with failures there ignored.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Form Form Data Delete

        #region Form Form Data Load

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Item throws when "Load" is missing. The catch then adds it with size 5 and sets
                // it, so either way "Load" holds "0" once this handler returns.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ResourceCosting) as API.Documents.Costing.ResourceCosting.IResourceCosting;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // In view mode the matrix editability and the form mode are left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    var matrix = form.Items.Item("RctCstMtx");
                    // With category "000" and editing disabled, the cost matrix is made read-only.
                    // Every other combination, for example category "000" with editing enabled, or
                    // any other category, makes it editable.
                    if (udo.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        matrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }
                    // Sets the form back to OK mode after the values and matrix settings have been
                    // written.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        #endregion Form Form Data Load

        #region Application Event Handling

        /// <summary>
        /// Only events from the "DORBEFEN_RscCost" form type reach these handlers.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so any other form type makes the handler
            // return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }

        #endregion Application Event Handling
    }
}
