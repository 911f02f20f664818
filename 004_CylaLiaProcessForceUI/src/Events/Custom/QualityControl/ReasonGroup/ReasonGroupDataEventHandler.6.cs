/*
 * Keeps Reason Group forms in step with a reason group document during add, update, delete and
 * load data events, and only forms of type DORBEFEN_ReasonGrp reach these handlers. Each handler
 * gets a new document from the factory and copies the form's values into it with LoadFromForm. It
 * then calls a matching hook on the document. A false result or an exception in a before handler
 * cancels the event through SetBubbleEvent(false, ...) with a translated message. Update is split
 * over two calls that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    [EnableEvent("DORBEFEN_ReasonGrp")]
    partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form's COM reference is released in finally, so it must not be used after this
            // handler returns.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is built for each event and filled from the form; a false result
                // from LoadToFormBeforeAdd refuses the add.
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    // The document's ErrorDescription goes into the translated add error, and
                    // bubbling false stops the add.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a record is not added when its check
                // throws.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing in finally keeps the form usable even when creating or loading the
                // document throws.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// No work is done here, because all add handling happens in the before handler.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter reuses them after the update, so on success the form is
                // not released here.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm, true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    // The update is cancelled here, so the form is released and the field cleared.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // tempForm can still be null if the exception came from reading CurrentForm
                // itself.
                if (tempForm != null)
                    Memory.ReleaseComObject(tempForm);
                tempForm = null;
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // LoadToForm writes the document, which has been kept since the before handler,
                // back onto the form after the update.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already gone through at this point, so an error is only shown on
                // the status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releasing the form and clearing the field end the state that
                // OnFormDataUpdateBefore set up.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                // A false result from CanDelete on the form's data cancels the delete with a fixed
                // message and no details.
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a record loads, the document is filled from the form, and
                // LoadToFormAfterLoad writes its results back.
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                // OK mode marks the loaded record as unchanged, and view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exception)
            {
                // A load cannot be cancelled, so an error here is only shown and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_ReasonGrp reach the handlers in this class. All
            // other forms are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
        }
    }
}
