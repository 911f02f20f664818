/*
 * Runs data-event hooks for the resource costing form, and each hook builds a fresh resource
 * costing document from the factory and copies the form's contents into it before checking or
 * reloading. Add, update and delete are checked in the Before hooks: a failure shows a status bar
 * error and clears the bubble flag so the operation is not carried out. The update pair shares
 * state, because the Before hook stores the form and document in instance fields and leaves the
 * form frozen, and the After hook reuses them to reload and thaw the form. A "Load" user data
 * source is set to "0" before a record loads and to "1" after an update. HandleEvent limits all of
 * this to forms whose type is "DORBEFEN_RscCost".
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ResourceCosting
{
    [EnableEvent("DORBEFEN_RscCost")]
    internal partial class ResourceCostingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks a new record before it is saved: the form is copied into a temporary document,
        /// and LoadToFormBeforeAdd then decides whether the add may go on. A false result or any
        /// exception cancels it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values move between the form and the document, and
                // the finally block always thaws the form, on success or failure.
                form.Freeze(true);
                IResourceCosting tempUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.U_RCst) as IResourceCosting;
                (tempUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                bool result = (tempUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form);
                if (result == false)
                {
                    // The document's ErrorDescription is shown as the reason, next to the
                    // translated add-error message.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Clears the ORCTRscNm user data source after a successful add, and any error here is
        /// ignored, so it never affects the saved record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Unlike the other hooks, this one keeps the form and document in fields and leaves the
        /// form frozen on success, because OnFormDataUpdateAfter relies on both to reload and thaw
        /// the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempForm.Freeze(true);
                this.tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.U_RCst) as IResourceCosting;
                (this.tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(this.tempForm);
                // The confirmation is asked only when the cost category code is "000" and
                // IsEditingEnabled returns true, and other records go straight to validation.
                if ((this.tempUdo.U_CostCategoryCode == "000") && ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                {
                    // MessageBox returns the 1-based index of the pressed button, so 2 means the
                    // second button, Cancel, was chosen and the update is cancelled.
                    if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_ResourceCosting_AreYouSureYouWantToChangeAndSaveQuestion"),
                        2, Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_OK"), Translation.GetTranslatedMessage("DORBEFEN_HelpConfig_Cancel"), "") == 2)
                    {
                        // Each cancelling path in this method thaws the form itself, since there
                        // is no finally block here to do it.
                        this.tempForm.Freeze(false);
                        SetBubbleEvent(false);
                        return;
                    }
                }

                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // document's ErrorDescription.
                bool result = (this.tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(this.tempForm);
                if (result == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription);
                    this.tempForm.Freeze(false);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Uses the form and document stored by OnFormDataUpdateBefore, so it must follow that
        /// hook, and the document held from before the save is written back into the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds the "Load" user data source with length 1, and any exception, such as when
                // the source already exists, is ignored, so this step only makes sure the source
                // is present.
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception e)
            {
            }
            try
            {
                (this.tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(this.tempForm);
                // Thaws the form frozen in OnFormDataUpdateBefore, both here on success and in the
                // catch block below.
                this.tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets the flag to "1" once the reload is done, and errors are ignored.
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Before a delete, the document built from the form is asked CanDelete, and a false answer
        /// or an exception cancels the delete with an error, while approval clears ORCTRscNm.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCosting tempUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.U_RCst) as IResourceCosting;
                (tempUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!tempUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    try
                    {
                        form.DataSources.UserDataSources.Item("ORCTRscNm").ValueEx = string.Empty;
                    }
                    catch (Exception e)
                    {
                    }
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        /// <summary>
        /// Marks "Load" as "0" before a record loads. If reading the item throws, the source is
        /// created with length 5 and then set, so the flag exists from the first load onward.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form curForm = businessObjectInfo.CurrentForm;
            try
            {
                curForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                curForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                curForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
        }
        /// <summary>
        /// Rebuilds the form from the loaded record: the form contents go into a fresh document and
        /// back out through LoadToForm. Then, outside view mode, the cost matrix editability is set
        /// and the form is put in OK mode.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IResourceCosting tempUDO = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.U_RCst) as IResourceCosting;
                (tempUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (tempUDO as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    var costMatrix = form.Items.Item("RctCstMtx");
                    // The matrix is locked only for cost category "000" when IsEditingEnabled
                    // returns false, and every other case makes it editable.
                    if (tempUDO.U_CostCategoryCode == "000" && !ResourceCostingGuiTools.IsEditingEnabled(string.Empty))
                    {
                        costMatrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_False);
                        ResourceCostingGuiTools.SetCostsMatrix(form, false);
                    }
                    else
                    {
                        costMatrix.SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, -1, BoModeVisualBehavior.mvb_True);
                        ResourceCostingGuiTools.SetCostsMatrix(form, true);
                    }
                    // Setting OK mode after these changes leaves the form marked as having no
                    // unsaved changes, so loading alone does not count as an edit.
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The comparison is an exact string match, so any other form type gets no handling from
        /// these hooks.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RscCost";
        }
    }
}
