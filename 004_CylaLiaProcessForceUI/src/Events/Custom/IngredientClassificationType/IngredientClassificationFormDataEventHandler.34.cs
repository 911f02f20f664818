/*
 * Runs the add, update, delete and load data events for forms of type "DORBEFEN_IgdClTp", which
 * HandleEvent filters on. Each handler gets an ingredient classification type document from the
 * factory, fills it from the current form and lets it check or rebuild the form. When a check
 * fails or throws, the handler shows an error on the status bar, and the before-events also set
 * the bubble flag to false to cancel the operation. Updates run in two steps: the before-event
 * saves the form and the document in class fields, and the after-event reads them back.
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
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler() : base() { }

        /// <summary>
        /// Checks the form contents before an add is committed, and cancels the add when the
        /// document rejects them.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form TempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its fields, and the finally block unfreezes it even if an exception is
                    // thrown.
                    TempForm.Freeze(true);
                    // A new document is made for each event and filled only from the form, so
                    // nothing from an earlier add carries over.
                    IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(TempForm);
                    // LoadToFormBeforeAdd returns false when the document rejects the data, and
                    // the document's ErrorDescription supplies the message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(TempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // Setting the bubble flag to false cancels the add, so the record is not
                        // written.
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // An exception is shown and registered, and it also cancels the add, so a
                    // failed check never lets the data through.
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    base.SetBubbleEvent(false);
                }
                finally
                {
                    TempForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                // Rethrows the exception unchanged, which keeps its original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add handler, this stores the form and the document in class fields instead of
        /// locals, and it does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // OnFormDataUpdateAfter reuses these fields, so it depends on this method
                    // having run first for the same update.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After an update, writes the saved document back into the form and then sets the "Load"
        /// user data source to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding "Load" fails once it already exists on this form, and the empty catch
                    // lets later updates carry on.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                }

                try
                {
                    ((UIUDOBean)(tempUdo)).LoadToForm(tempForm);
                    // The form is unfrozen in both the success branch and the catch branch.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // A failure here is swallowed, so the update result stands and no error is
                    // shown.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Before a delete, asks the document filled from the form whether the record can be
        /// removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form TempForm = businessObjectInfo.CurrentForm;
                try
                {
                    TempForm.Freeze(true);
                    IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(TempForm);
                    // When CanDelete returns false, the delete is cancelled and the document's
                    // ErrorDescription is shown.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    base.SetBubbleEvent(false);
                }
                finally
                {
                    TempForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, sends the data from the form to the document and back, so the form
        /// shows what the document builds from the loaded values.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form TempForm = businessObjectInfo.CurrentForm;
                try
                {
                    TempForm.Freeze(true);
                    IIngredientClassificationType tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                    (tempUdo as UIUDOBean).LoadFromForm(TempForm);
                    (tempUdo as UIUDOBean).LoadToForm(TempForm);
                    // Any mode other than view is set to OK, so a freshly loaded record is not
                    // treated as edited. A load error skips this step and does not cancel the
                    // event.
                    if (TempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        TempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    TempForm.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the "DORBEFEN_IgdClTp" form type, so the handlers above never
            // run for other forms.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
