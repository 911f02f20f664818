/*
 * Handles data events of the ingredient template form. Before add and update, it builds an
 * ingredient template document from the form and lets it check and write back to the form,
 * cancelling the event with a status-bar error when that fails. Before delete, it asks the
 * document whether deletion is allowed, and after load it passes the document through the form.
 * The tempForm and tempUdo fields are shared between calls, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run first. The form is frozen while the document works on it, and
 * for adds that freeze is released only in OnFormDataAddAfter or on failure.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Stores the form in the tempForm field but builds the document in a local variable, so
        /// the tempUdo field is not set here. On success the form stays frozen until
        /// OnFormDataAddAfter releases it, while both failure paths unfreeze it themselves and
        /// cancel the add through SetBubbleEvent(false).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                businessObjectInfo.CurrentForm.Freeze(true);
                IIngredientTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.plt_IgnTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm);
                // A false result reports the document's own ErrorDescription, whereas the catch
                // below reports the exception message.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeAdd(businessObjectInfo.CurrentForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    businessObjectInfo.CurrentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Releases the freeze left in place by OnFormDataAddBefore and redraws the form.
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Unlike the add path, this does not freeze the form, and it keeps the document in the
        /// tempUdo field so OnFormDataUpdateAfter can write it back after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.plt_IgnTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(businessObjectInfo.CurrentForm);
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(businessObjectInfo.CurrentForm) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the "Load" user data source is tried on every update and any error is
                // ignored, so a failure here never blocks the write-back that follows.
                try
                {
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception ex)
                {
                }
                // Writes the document kept by OnFormDataUpdateBefore back onto the form stored
                // with it. Errors are shown and registered but not rethrown, and the form is
                // unfrozen on both paths.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                // The "Load" value is then set to "2", again ignoring any error, such as when the
                // data source could not be created above.
                try
                {
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletion is cancelled when CanDelete returns false. The finally block unfreezes the form
        /// whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientTemplate tempUdo=UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.plt_IgnTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                if (tempUdo.CanDelete() == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reads the loaded record into a new document and then writes it back with LoadToForm.
        /// Load errors are only reported, and the event is not cancelled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientTemplate tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.plt_IgnTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);
                // A form in view mode is left as it is, and any other mode becomes OK mode after
                // the write-back.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the same form type as the EnableEvent attribute, so only ingredient template
            // forms reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }

    }
}
