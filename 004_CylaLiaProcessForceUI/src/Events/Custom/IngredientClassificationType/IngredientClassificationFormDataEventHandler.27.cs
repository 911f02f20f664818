/*
 * Checks and syncs an ingredient classification type form with its document object around the
 * host's add, update, delete and load data events. Each handler builds a new document through the
 * factory and fills it from the form. It then either runs a check or writes the document back into
 * the form. A failed check or a thrown exception shows a status-bar error, and the before-handlers
 * also call SetBubbleEvent(false) to cancel the pending action. The update pair shares tempForm
 * and tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same
 * update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Extensions;
using CylaLia.ProcessForce.UI.Annotations;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Properties;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{ 
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {                  
        #region ceo methods
        /// <summary>
        /// Runs before the record is added, and calling SetBubbleEvent(false) here stops the add.
        /// </summary>
        public override void OnFormDataAddBefore([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraws while the document reads and writes form items, and
                // the finally block unfreezes on both success and failure.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfi_IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)udo).LoadFromForm(form);
                // A false result means the document rejected the form data, and its
                // ErrorDescription holds the reason shown to the user.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                // The exception is both shown and registered, and then the add is cancelled as for
                // a failed check.
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and document go into fields rather than locals because OnFormDataUpdateAfter
        /// reuses them to refill the form.
        /// </summary>
        public override void OnFormDataUpdateBefore([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfi_IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                // This follows the same check pattern as the add handler, using the update check
                // and the update message key.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// This depends on tempForm and tempUdo having been set by OnFormDataUpdateBefore for this
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This adds a "Load" user data source, and any exception from the add is swallowed
                // so the refill below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch
            {
            }

            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen here on success, and the catch repeats this because the
                // block has no finally.
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            try
            {
                // "Load" is set to "1" only after the form has been refilled, and any failure here
                // is also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete on the document, filled from the current form, returns
        /// false.
        /// </summary>
        public override void OnFormDataDeleteBefore([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfi_IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)udo).LoadFromForm(form);
                if (!((IUDOBean)udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, the form is refreshed by passing it through the document: the form
        /// values are read in and then written back with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfi_IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // After the refill the form goes to OK mode, unless it is in view mode, which is
                // left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) 
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
              
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent([Log(AttributeExclude = true)] ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms of type "DORBEFEN_IgdClTp", the same id given to
            // EnableEvent on the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }        
        #endregion        
    }
}
