/*
 * Handles data events of the ingredient classification form. Before an add, update or delete, it
 * builds a classification document from the form contents and cancels the action with
 * SetBubbleEvent(false) if the document rejects it or an exception is thrown. After a load or an
 * update, it writes the document back into the form. Every failure is shown on the status bar and
 * registered with the exception handler. The update pair shares instance state: the before-handler
 * stores the form and document that the after-handler reuses, so it relies on the before-handler
 * having run first for the same form.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;

using PostSharp.Patterns.Diagnostics;

using SAPbouiCOM;

using Factory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using UIUDOBean = CylaLia.ProcessForce.API.Core.UIUDOBean;
using IIngredientClassification = CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
using StatusBar = CylaLia.Core.UI.Tools.StatusBarTools;
using ExceptionHandler = CylaLia.Core.Exceptions.ExceptionHandler;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {

        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false or any step throws; the finally
        /// block unfreezes the form on every path, including errors.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // The document is created with an empty key and only filled from the form, so it
                // reflects what the user entered, not a stored record.
                var tempUdo = Factory.CreateDocument(string.Empty, ObjectTypes.piClassificationDoc) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(form);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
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

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form and keeps form and document
        /// in instance fields rather than locals, so OnFormDataUpdateAfter can reload that same
        /// document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // The form is looked up by its UID, and the result is what OnFormDataUpdateAfter
                // later unfreezes and writes into.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                tempUdo = Factory.CreateDocument(string.Empty, ObjectTypes.piClassificationDoc) as IIngredientClassification;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the "Load" user data source throws if the form already has one; that
                // error is swallowed so that later updates still reach the value assignment below.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            { }

            // Writes back the document prepared in OnFormDataUpdateBefore, not a freshly read one.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                
            }
            catch (Exception ex)
            {
                // Unfreezing here as well as in the try block keeps the form from staying frozen
                // when LoadToForm throws.
                tempForm.Freeze(false);
                StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Set to "1" only after the reload attempt, and any failure to find or set the
                // data source is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                var tempUdo = Factory.CreateDocument(string.Empty, ObjectTypes.piClassificationDoc) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(form);

                // CanDelete alone decides whether the delete may go ahead; when it refuses,
                // ErrorDescription supplies the message shown to the user.
                if (!tempUdo.CanDelete())
                {
                    StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                IIngredientClassification tempUdo = Factory.CreateDocument(string.Empty, ObjectTypes.piClassificationDoc) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(form);
                (tempUdo as UIUDOBean).LoadToForm(form);

                // After LoadToForm has written into the form, any mode other than view is reset to
                // OK mode; a form in view mode stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBar.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Returns true only for an exact, case-sensitive match on the form type, so these handlers
        /// act on ingredient classification forms alone.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
