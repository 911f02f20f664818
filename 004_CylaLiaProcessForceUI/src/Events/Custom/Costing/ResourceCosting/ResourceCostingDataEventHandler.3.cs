/*
 * Guards and refreshes the "DORBEFEN_RscCost" form around SAP Business One data events. Each
 * before-handler builds a new resource costing document from the factory, fills it from the form
 * and runs a check. If the check fails or throws, it shows a translated status-bar error and calls
 * SetBubbleEvent(false), so the add, update or delete does not go ahead. The update handlers share
 * tempForm and tempUdo: the before-step stores them and leaves the form frozen, and the after-step
 * reloads that document into the same form and unfreezes it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using CylaLia.ProcessForce.API.Parameters;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    partial class ResourceCostingDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Freeze is released in finally, so the form is unfrozen whether the check passes, fails
        /// or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCECOSTING) as IResourceCosting;
                (resourceCosting as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, the reason is in ErrorDescription, which
                // is shown before the add is cancelled.
                if (!(resourceCosting as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourceCosting.ErrorDescription);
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
                // After a successful add, the ORCTRscNm user field is cleared; if that data source
                // is absent, the exception is ignored.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields so OnFormDataUpdateAfter can reuse the same form and document;
                // on the success path the form stays frozen until that handler unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCECOSTING) as IResourceCosting;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // If the category code is "000" and IsEditingEnabled is true, the user is asked to
                // confirm. The message box returns 2 for the second (Cancel) button, which
                // unfreezes the form and cancels the update. The tests run left to right, so the
                // dialog appears only when both earlier tests pass.
                if (tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty) && Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel")) == 2)
                {
                    tempForm.Freeze(false);
                    SetBubbleEvent(false);
                    return;
                }

                // If the pre-update check fails, the form has to be unfrozen here, because the
                // update is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
                // The null check covers a failure that happens before tempForm has been assigned.
                if (tempForm != null)
                    tempForm.Freeze(false);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Creates the "Load" flag with size 1; if it already exists, for example from
                // OnFormDataLoadBefore, Add throws and the error is ignored.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception ex)
            {
            }
            // Writes the stored document back into the form after the update and then unfreezes
            // it; the catch also unfreezes, so an error cannot leave the form frozen.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                // Sets the "Load" flag to "1" once the refresh has run; any failure is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCECOSTING) as IResourceCosting;
                (resourceCosting as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete goes ahead; when it returns false,
                // ErrorDescription holds the reason and the delete is cancelled.
                if (!resourceCosting.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", resourceCosting.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        // ORCTRscNm is cleared only when deletion is allowed; a missing data
                        // source is ignored.
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception ex)
                    {
                    }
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

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Resets the "Load" flag to "0" before data loads. If Item throws because the
                // source does not exist yet, the catch creates it with size 5 and then sets it.
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                form.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // Reads the loaded record from the form into a new document and writes it back
                // into the same form through LoadToForm.
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RESOURCECOSTING) as IResourceCosting;

                (resourceCosting as UIUDOBean).LoadFromForm(form);
                (resourceCosting as UIUDOBean).LoadToForm(form);

                // View mode is left untouched; in any other mode the matrix editability is set and
                // the form is then forced to OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    var itemRCostMtx = form.Items.Item("RctCstMtx");
                    // Example: code "000" with editing disabled makes RctCstMtx non-editable and
                    // calls SetCostsMatrix with false; any other code, or editing enabled, makes
                    // it editable. This is the opposite of the IsEditingEnabled test that triggers
                    // the confirmation in OnFormDataUpdateBefore.
                    if (resourceCosting.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        itemRCostMtx.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        itemRCostMtx.SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, -1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and logged, but the load itself is not cancelled, and
                // finally still unfreezes the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           // Limits these handlers to forms whose FormTypeEx equals "DORBEFEN_RscCost", the same
           // id given in the EnableEvent attribute.
           return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
