/*
 * Checks and refreshes records of one form type as SAP Business One form data events are raised
 * for the form with type "DORBEFEN_IgdClTp". Each handler asks UdoFactoryClass for a new
 * ingredient classification type document and fills it from the form with LoadFromForm. The
 * document then either validates the add, update or delete, or writes its values back to the form.
 * A failed check or an exception shows a status bar error and calls SetBubbleEvent(false). The
 * update pair shares tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                // Freezing stops the form repainting while the document reads and writes its
                // items, and the finally block unfreezes it even when something throws.
                tempForm.Freeze(true);
                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // LoadToFormBeforeAdd returns false when the document rejects the add, and its
                // ErrorDescription then holds the reason shown to the user.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Setting the bubble flag to false cancels the add.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Exceptions are both shown on the status bar and passed to the central error
                // handler.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Nothing is declared locally here: the form and document go into the shared
                // tempForm and tempUdo, so that OnFormDataUpdateAfter can write this same document
                // back into the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
                // This adds a user data source named "Load" of short-number type with length 1.
                // Any error from the add is swallowed, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here on success and again in the catch block on failure,
                // because this method has no finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {

                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
            try
            {
                // "Load" is set to "1" only after the document has been written back to the form.
                // Errors here are ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // CanDelete decides whether the record may be removed; when it returns false, the
                // delete is cancelled and its ErrorDescription is shown.
                if (!tempUdo.CanDelete())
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
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // After the document is written into the form, forms in any mode other than view
                // mode are set to OK mode, and view mode is left unchanged.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {

                // Load errors are shown and logged, but the event is not cancelled, unlike the
                // add, update and delete handlers.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                businessObjectInfo.CurrentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for an exact, case-sensitive match with the same form type named
            // in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
