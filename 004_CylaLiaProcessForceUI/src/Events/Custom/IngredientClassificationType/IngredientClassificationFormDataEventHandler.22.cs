/*
 * Checks and refreshes Ingredient Classification Type forms around their data events, and acts
 * only when HandleEvent confirms the form type. Each handler builds an
 * IIngredientClassificationType document from the factory, fills it from the form with
 * LoadFromForm, and then either validates it or writes it back to the form. Before-add,
 * before-update and before-delete failures show a status-bar error and call SetBubbleEvent(false)
 * to stop the action. tempForm and tempUdo carry state from OnFormDataUpdateBefore into
 * OnFormDataUpdateAfter, so the after-update refresh depends on the before-update handler having
 * run for the same form.
 */
using SAPbouiCOM;

using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Queries.Fillers;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{  
    [EnableEvent("DORBEFEN_IgdClTp")]
    internal partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen during the read and validation, and the finally block
                // unfreezes it whether validation passes, fails or throws.
                form.Freeze(true);

                IIngredientClassificationType udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;

                (udoObject as UIUDOBean).LoadFromForm(form);

                // LoadToFormBeforeAdd returns false when validation fails, and the document's
                // ErrorDescription then holds the message shown to the user.
                if (!(udoObject as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoObject.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // Any exception also blocks the add, so a document that could not be built or
                // checked is never saved.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            #region load udo from form and validate form

            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
                // the same form and document to redraw the form after the save.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // The same checks run as for an add, but through LoadToFormBeforeUpdate; this
                // method does not freeze the form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }

            #endregion load udo from form and validate form
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //Refresh From by Re-LoadToForm

            #region refresh form

            try
            {
                // The empty catch lets the refresh go on even when Add throws, for example on a
                // later update of the same form once the "Load" source already exists.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen on both the success and the error path because this method
                // has no finally block.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // "Load" is set to "1" only after LoadToForm has run, and any failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }

            #endregion refresh form
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IIngredientClassificationType udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (udoObject as UIUDOBean).LoadFromForm(form);

                // Deletion is allowed only when CanDelete on the document loaded from the form
                // agrees; otherwise its ErrorDescription is shown and the delete is cancelled.
                if (!udoObject.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoObject.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The document is read from the form and written straight back, so LoadToForm can
                // fill in whatever it derives from the loaded record.
                IIngredientClassificationType udoObject = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (udoObject as UIUDOBean).LoadFromForm(form);

                (udoObject as UIUDOBean).LoadToForm(form);

                // The mode is set back to OK after the write-back so the loaded record is not left
                // looking edited, while a form in view mode keeps its read-only state.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // A load error is only reported; the record stays loaded because nothing cancels
                // the event here.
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
            // Only forms whose FormTypeEx is "DORBEFEN_IgdClTp" reach the handlers above; the same
            // string is given to the EnableEvent attribute.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";

            return result;
        }
    }
}
