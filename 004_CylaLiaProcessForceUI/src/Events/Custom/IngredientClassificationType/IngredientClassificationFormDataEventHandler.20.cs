/*
 * Checks and refreshes an ingredient classification type form around its add, update, delete and
 * load events. Each handler builds the document object through the factory, fills it from the form
 * with LoadFromForm, and then asks it to check the data or write values back. When a check fails
 * or an exception is thrown, the before-handlers show a status bar error and set the bubble event
 * to false so the action is cancelled. The update handlers share the tempForm and tempUdo fields:
 * the after-update step reads what the before-update step stored, so it relies on that order for
 * the same form.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler() : base() { }

        /// <summary>
        /// Freezes the form so the document's writes to it are drawn once; the finally block
        /// unfreezes it even when creating, loading or checking the document throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            API.Documents.Ingredients.IIngredientClassificationType tempUdo;

            try
            {
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIGCT) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                // LoadToFormBeforeAdd returns false when the document rejects the data, and its
                // ErrorDescription is then shown as the reason.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {

                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            { tempForm.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // nothing to do
        }

        /// <summary>
        /// Assigns the shared tempForm and tempUdo rather than locals, so the after-update handler
        /// can write the same document back to the same form. This handler does not freeze the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIGCT) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {

                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source that already exists throws, so the empty catch lets a
                // second update on the same form carry on to the reload.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Unfreezing happens in both the success and the error branch instead of in a
                // finally block.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // The Load flag is set only after LoadToForm has run, whether or not that call
                // succeeded.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Uses local variables, unlike the update handlers, so a delete leaves the shared tempForm
        /// and tempUdo unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            API.Documents.Ingredients.IIngredientClassificationType tempUdo;

            try
            {
                tempForm.Freeze(true);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIGCT) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                // CanDelete decides on the document as read from the form; a false result cancels
                // the deletion and shows the document's error text.
                if (!tempUdo.CanDelete())
                {

                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            { tempForm.Freeze(false); }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // nothing to do here
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // nothing to do here
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form data and writes it back, so the form
        /// shows what the document produces after a record is read.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                API.Documents.Ingredients.IIngredientClassificationType tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_OIGCT) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);

                // Setting OK mode after the write-back shows the loaded record as having no
                // unsaved changes; view mode is left alone so the form stays read-only.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are shown and logged, but the bubble event is not changed, because
                // an after-event has nothing left to cancel.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            { tempForm.Freeze(false); }
        }

        /// <summary>
        /// The check is an exact, case-sensitive string comparison, so the form type must match the
        /// one in the EnableEvent attribute character for character.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_IgdClTp reach this handler.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
