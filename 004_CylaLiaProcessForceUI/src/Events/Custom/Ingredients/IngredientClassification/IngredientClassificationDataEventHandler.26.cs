/*
 * Validates the ingredient classification form against its document object and keeps the two in
 * sync around SAP Business One form data events. Each before-event handler builds a new
 * classification document from the factory, loads it from the form and lets it check the add,
 * update or delete. A failed check or any exception shows a status bar error, registers it and
 * cancels the event. Update is split across two calls: OnFormDataUpdateBefore stores the form and
 * document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them to write data
 * back, so it relies on the before handler having run first. HandleEvent limits all of this to
 * forms of type DORBEFEN_IgdClass.
 */
using CylaLia.Core;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is committed, and clearing the bubble flag stops the add. The
        /// document re-reads the form, and the boolean result of LoadToFormBeforeAdd decides
        /// whether the add goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing suppresses redraws while the document reads and writes form items.
                    // The finally block unfreezes the form even when an exception is caught.
                    currentForm.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassificationDocument) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    // A false result means the document rejected the add, and its ErrorDescription
                    // carries the reason shown to the user.
                    if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is treated like a failed check: it is reported, registered
                    // with ExceptionHandler, and the add is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Rethrows unchanged so the caller sees the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// No work is done after an add completes.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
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
        /// Runs before an update. Unlike the add and delete handlers, it keeps the form and
        /// document in the tempForm and tempUdo fields, because OnFormDataUpdateAfter needs the
        /// same document to write the saved state back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form is looked up by FormUID through the application connection rather
                    // than taken from CurrentForm.
                    tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                    tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassificationDocument) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // False means the document refused the update, so the event is cancelled;
                    // tempUdo still holds the rejected document.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Writes tempUdo back to tempForm after an update is saved, so it must follow
        /// OnFormDataUpdateBefore for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // is needed when DocStatus is changed, error occurs otherwise
                    // "Error -5002: Incorrect UserDataSource edit mode 5002-11"
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                    // Do nothing if it already exists
                }
                // There is no finally here, so unfreezing happens in both the success and the
                // error path. Errors are reported but cannot cancel an update that has already
                // happened.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                // Setting "Load" to "1" runs whether or not the Add above succeeded, and a failure
                // here is ignored.
                try
                {
                    // to prevent from "Invalid Mode" error due to no way of checking whether a UserDataSource already exists
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex) { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, the document loaded from the form decides through CanDelete whether
        /// deletion is allowed. A false result or any exception cancels the delete and puts the
        /// reason on the status bar.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;
                try
                {
                    currentForm.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassificationDocument) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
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
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the document reads the form and writes its own view back, so
        /// the form shows whatever LoadToForm fills in.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form currentForm = businessObjectInfo.CurrentForm;

                try
                {
                    currentForm.Freeze(true);
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfIngredientClassificationDocument) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(currentForm);
                    // Writing values can switch the form into update mode. Resetting to OK mode
                    // keeps a freshly loaded record from appearing edited, while view mode is left
                    // as it is.
                    if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        currentForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are only reported, since there is no event to cancel once the
                    // data has loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    currentForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Filters events to forms whose FormTypeEx is exactly "DORBEFEN_IgdClass", the same type
        /// named in the EnableEvent attribute. Any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
