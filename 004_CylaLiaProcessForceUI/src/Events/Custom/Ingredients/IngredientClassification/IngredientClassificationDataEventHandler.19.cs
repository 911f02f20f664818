/*
 * Handles SAP Business One form data events for the DORBEFEN_IgdClass form type: before add,
 * update and delete, and after update and load. Each handler gets a new ingredient classification
 * document from the factory and fills it from the form with LoadFromForm. It then either validates
 * the document or writes it back to the form. In the before handlers, a failed check or any
 * exception shows a status bar error and calls SetBubbleEvent(false) to cancel the action.
 * Exceptions are also registered with the exception handler. Update is split across two events:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reuses them, so it depends on the before event having set them.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Exceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {
        }
        /// <summary>
        /// Freezes the form, reads it into a document and runs LoadToFormBeforeAdd; a false result
        /// cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Frm = businessObjectInfo.CurrentForm;

            try
            {
                Frm.Freeze(true);

                IIngredientClassification Udo;

                // The result is cast with as, so if the factory returns another type the next call
                // throws, and the catch below turns that into a cancelled add.
                Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as
                    IIngredientClassification;

                (Udo as UIUDOBean).LoadFromForm(Frm);

                if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(Frm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on success, cancel or exception alike, so the form is not left frozen by
                // this handler.
                Frm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by FormUID and kept in tempForm for OnFormDataUpdateAfter;
                // unlike the add and delete handlers, this method does not freeze the form.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update, but tempForm and tempUdo still hold this
                // attempt's values.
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
                // Adds a one-character short number user data source named Load; any exception
                // from adding it is swallowed, so the reload below still runs.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {                
            }
            try
            {                

                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Reuses the document built in OnFormDataUpdateBefore rather than reading the form
                // again, and writes it back to the saved form.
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
                // Sets Load to 1 after the form has been reloaded; errors here are swallowed as
                // well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {                
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Frm = businessObjectInfo.CurrentForm;

            try
            {
                Frm.Freeze(true);

                IIngredientClassification Udo;

                Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as
                    IIngredientClassification;

                (Udo as UIUDOBean).LoadFromForm(Frm);

                // The delete goes ahead only when CanDelete returns true; otherwise its
                // ErrorDescription is shown and the delete is cancelled.
                if (!Udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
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
                Frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Frm = businessObjectInfo.CurrentForm;

            try
            {
                Frm.Freeze(true);

                // The document is read from the loaded form and written straight back, so the form
                // shows whatever LoadToForm derives from the record.
                IIngredientClassification Udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassification) as
                    IIngredientClassification;

                (Udo as UIUDOBean).LoadFromForm(Frm);
                (Udo as UIUDOBean).LoadToForm(Frm);

                // View mode is left unchanged; any other mode is set to OK mode after the reload.
                if (Frm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Frm.Mode = BoFormMode.fm_OK_MODE;
                }

            }
            catch (Exception ex)
            {
                // Load errors are only reported and registered; this handler never calls
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Frm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            // Only forms of type "DORBEFEN_IgdClass" are handled, matching the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
