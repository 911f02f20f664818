/*
 * Checks and refreshes records for one kind of form by handling its add, update, delete and load
 * data events. Each handler that does work builds a new document object from the factory and fills
 * it from the form with LoadFromForm. The before-add, before-update and before-delete handlers
 * then run a check and cancel the event with SetBubbleEvent(false) if it fails. The after-update
 * and after-load handlers write the object back with LoadToForm. Errors are shown on the status
 * bar and registered with the exception handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using SAPbouiCOM;


    /// <summary>
    /// The same form type string is compared in HandleEvent, so the two values are kept equal.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is saved and is the last point where it can be stopped: a false
        /// result from LoadToFormBeforeAdd or any exception cancels it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing happens inside the try so that the finally block unfreezes the form on
                // every path, including exceptions.
                tempForm.Freeze(true);
                // The document is cast with "as", so a wrong type gives null; the next call then
                // throws, and the catch below cancels the add.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // The message comes from the document's ErrorDescription, so the user sees why
                    // the check failed.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exception)
            {
                // An exception also cancels the add, so a record is never saved when the check did
                // not finish.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, exception: exception);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Follows the same check-and-cancel pattern as the add handler but uses
        /// LoadToFormBeforeUpdate and does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, exception: exception);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Reloads the form from a fresh document after a successful update, so the form shows the
        /// data as the document object produces it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            IIngredientClassificationType tempUdo = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Registers a one-character "Load" user data source. Any failure here is
                    // ignored, so the reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (System.Exception)
                {
                }

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here and again in the catch, since this method has no
                // finally that unfreezes it.
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, exception: e);
            }
            finally
            {

                try
                {
                    // Sets "Load" to "1" whether or not the reload succeeded. The empty catch
                    // keeps a missing source from raising out of the handler.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";

                }
                catch (System.Exception)
                {
                }
            }
        }

        /// <summary>
        /// Asks the document whether deletion is allowed. Either a false result or an exception
        /// cancels the delete and shows an error.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, exception: exception);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After the record is read, runs it through the document object and writes the result back
        /// to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Moves any mode other than view mode to OK mode after the reload. View mode is
                // left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exception)
            {
                // Load errors are only shown and logged; nothing here cancels the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, exception: exception);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Restricts the handler to forms whose FormTypeEx matches this string exactly, using an
        /// ordinal, case-sensitive comparison.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
