/*
 * Handles data events for forms of type "DORBEFEN_IgdClTp" by passing each through an ingredient
 * classification type document created by UdoFactoryClass. Before an add, update or delete, the
 * form's values are read into a new document, which then approves or rejects the operation. If it
 * rejects or an exception occurs, the handler shows a status-bar error and calls
 * SetBubbleEvent(false) to cancel. An update spans two events that share tempForm and tempUdo:
 * OnFormDataUpdateBefore fills them and OnFormDataUpdateAfter reads them. After a load, the
 * document rewrites the form's values.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler()
        {
        }

        /// <summary>
        /// A new document is built for each add, so nothing from an earlier event carries over.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while it is read and written. The
                    // finally block unfreezes it on every path, including the early return and the
                    // catch.
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the document rejects the data, and
                    // udo.ErrorDescription then holds the reason shown to the user.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        // Passing false to SetBubbleEvent stops the add, so no record is written.
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // An exception also cancels the add, after RegisterError logs it, so a failed
                    // check never lets the data through.
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Only errors from reading CurrentForm or from the finally block reach this
                // handler, and they are rethrown to the caller.
                throw;
            }
        }

        /// <summary>
        /// No work runs after a successful add, and exceptions pass straight to the caller.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Storing the form and document in fields lets OnFormDataUpdateAfter reuse this
                // same document after the update is saved. The after-update handler depends on
                // this method having run first.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // If LoadToFormBeforeUpdate returns false, the update is cancelled, but tempForm
                // and tempUdo keep the rejected values.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // This creates the "Load" user data source with one short-number slot. Any
                    // exception here is ignored, so the write-back below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load",SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,1);
                }
                catch(Exception Ex)
                {

                }
                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // Both the success path and the catch unfreeze the form, so the write-back
                    // leaves it unfrozen even when it fails.
                    tempForm.Freeze(false);
                }
                catch(Exception Ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                    ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                }
                try
                {
                    // "Load" is set to "1" only after LoadToForm has been attempted. A failure
                    // here is ignored as well.
                    tempForm.DataSources.UserDataSources.Item("Load").Value= "1";
                }
                catch (Exception Ex)
                {

                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // CanDelete is the only check before a delete; when it returns false,
                    // ErrorDescription explains why.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing is checked before a load, so every load proceeds.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.IngredientClassificationType) as API.Documents.Ingredients.IIngredientClassificationType;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    // After the document rewrites the form, any mode other than view is set to OK
                    // mode. A form in view mode keeps that mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    // A load error is logged and shown but does not cancel anything, because
                    // SetBubbleEvent is not called here.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The handler claims only events whose FormTypeEx equals "DORBEFEN_IgdClTp"; any
                // other form type returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
