/*
 * Hooks the data events of the resource costing form, rebuilding a resource costing document from
 * the form at each add, update, delete and load, and using its checks to allow or cancel the
 * action. Each handler freezes the form while it works, and cancels the action with
 * SetBubbleEvent(false) after showing an error on the status bar. Update is split across two
 * events that share the tempForm and tempUdo fields: the before handler fills them and the after
 * handler writes the stored document back to the form. The "Load" user data source is set to "0"
 * before a load and to "1" after an update.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        public ResourceCostingDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a fresh document from the form and lets LoadToFormBeforeAdd validate it; a false
        /// result, or any exception, cancels the add, and the finally block unfreezes the form on
        /// every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCpUdo) as IResourceCosting;
                (resourceCosting as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!(resourceCosting as API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", resourceCosting.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Clears the ORCTRscNm user data source after a successful add, ignoring any failure, such
        /// as the source not existing on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the form and document in fields so OnFormDataUpdateAfter can reuse them. On the
        /// success path the form is left frozen, and OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempForm.Freeze(true);
                this.tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCpUdo) as IResourceCosting;
                (this.tempUdo as API.Core.UIUDOBean).LoadFromForm(this.tempForm);
                // Asks for confirmation only when the category code is "000" and editing is
                // enabled. MessageBox returns the 1-based index of the chosen button, so 2 means
                // the Cancel button and the update is dropped.
                if (this.tempUdo.U_CostCategoryCode == "000" && ResourceCostingGuiTools.IsEditingEnabled(string.Empty) && ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"), 2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                {
                    this.tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
                else if (!(this.tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription);
                    // Unfrozen here because this path also cancels the update.
                    this.tempForm.Freeze(false);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // The form field can still be null if the exception came from reading CurrentForm
                // on the first call.
                if (this.tempForm != null)
                {
                    this.tempForm.Freeze(false);
                }
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Writes the document kept by the update-before handler back into the form, then unfreezes
        /// the form left frozen by that handler.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds the "Load" flag in case the form lacks it; the exception on an existing
                // source is swallowed.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (this.tempUdo as API.Core.UIUDOBean).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezes even when LoadToForm fails, but unlike the before handlers it does not
                // cancel anything, since the update has already happened.
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Marks the form as loaded after the update; OnFormDataLoadBefore sets this same
                // flag to "0".
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancels the delete when the document's CanDelete check fails. Otherwise it clears
        /// ORCTRscNm, ignoring any errors there so that a missing source cannot block the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCpUdo) as IResourceCosting;
                (resourceCosting as API.Core.UIUDOBean).LoadFromForm(currentForm);
                if (!((IUDOBean)resourceCosting).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)resourceCosting).ErrorDescription);
                    this.SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        currentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Resets the "Load" flag to "0", creating it with length 5 when Item throws because the
        /// source is not there yet.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                currentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                currentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }

        /// <summary>
        /// Round-trips the loaded record through the document (LoadFromForm then LoadToForm), then
        /// sets whether the costs matrix can be edited, unless the form is in view mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IResourceCosting resourceCosting = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCpUdo) as IResourceCosting;
                (resourceCosting as API.Core.UIUDOBean).LoadFromForm(currentForm);
                (resourceCosting as API.Core.UIUDOBean).LoadToForm(currentForm);
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Item obj = currentForm.Items.Item("RctCstMtx");
                    // The matrix is locked only when the category code is "000" and editing is
                    // disabled. Any other code, or "000" with editing enabled, leaves it editable.
                    if (resourceCosting.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        // The -1 mode mask applies the editable setting to every form mode, not
                        // just the current one.
                        obj.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(currentForm, false);
                    }
                    else
                    {
                        obj.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(currentForm, true);
                    }
                    // Setting values through LoadToForm can leave the form looking changed, so the
                    // mode is forced back to OK after a load.
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Limits handling to forms whose type is "DORBEFEN_RscCost", the same key named in the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
