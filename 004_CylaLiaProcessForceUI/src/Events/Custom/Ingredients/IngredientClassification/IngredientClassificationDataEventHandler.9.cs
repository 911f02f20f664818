/*
 * Handles the data events of the ingredient classification form. Before an add, update or delete,
 * it builds a fresh ingredient classification document from the form's contents and lets that
 * document check the action, stopping it with a status-bar error when the check fails. After a
 * load, it rewrites the form from the document and sets the form's mode. The update handlers share
 * the tempForm and tempUdo fields: OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter
 * reuses them, so the two must run in that order for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler() : base() { }
        /// <summary>
        /// Before a new record is added, the form is read into the document, and
        /// LoadToFormBeforeAdd checks it against the form. A false result or any exception shows
        /// the add error in the status bar and clears the bubble flag, so the add does not go
        /// ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
            // The form stays frozen while it is read and possibly rewritten; the finally block
            // unfreezes it on every path, including when an exception is thrown.
            currentForm.Freeze(true);
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingredientClassification) as IIngredientClassification;
            (udo as UIUDOBean).LoadFromForm(currentForm);
            
            if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                SetBubbleEvent(false);
            }
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // The error is both shown to the user and registered with the exception handler,
                // together with the exception itself.
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Unlike the add handler, this one keeps the form and document in the tempForm and tempUdo
        /// fields rather than in locals, because OnFormDataUpdateAfter reuses both. The form is
        /// looked up by its UID in the application's form collection.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingredientClassification) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }


        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a short-number user data source named "Load" with length 1. Any exception
                // from Add is swallowed, so the reload below still runs even when Add fails.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {

            }
            // The document and form come from the preceding OnFormDataUpdateBefore. The document
            // is written back to that form, and the form is unfrozen whether or not the write
            // succeeds.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {

                // "Load" is set to "1" only after the reload has been tried; a failure here is
                // ignored, as with the Add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Deletion goes ahead only if CanDelete returns true for the document built from the form;
        /// otherwise the delete error with the document's ErrorDescription is shown and the bubble
        /// flag is cleared.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
            currentForm.Freeze(true);
            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingredientClassification) as IIngredientClassification;
            (udo as UIUDOBean).LoadFromForm(currentForm);
            if (!(udo).CanDelete())
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                SetBubbleEvent(false);
            }
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }
        /// <summary>
        /// After a record loads, the form is read into the document and written straight back by
        /// LoadToForm. Errors are reported and registered, but unlike the before-handlers this one
        /// does not clear the bubble flag.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
            currentForm.Freeze(true);


            var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingredientClassification) as IIngredientClassification;
            (udo as UIUDOBean).LoadFromForm(currentForm);
            (udo as UIUDOBean).LoadToForm(currentForm);

                // View mode is left as it is; any other mode becomes OK mode, so the freshly
                // loaded record shows as unchanged.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IgdClass" are handled; data events from every other form
            // are passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
