/*
 * Handles data events for forms of type "DORBEFEN_ReasonGrp". Each handler gets a reason group
 * document from the factory, fills it from the current form, and lets it validate the data or
 * write values back to the form. The before-add, before-update and before-delete handlers cancel
 * the event with SetBubbleEvent(false, ...) and a translated message when the document refuses or
 * an exception is thrown. Update is split across two events: the before handler stores the form
 * and document in tempForm and tempUdo, and the after handler writes that document back to that
 * form and releases it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonGroup
{
    /// <include file='PostSharp.xml' path='doc/logging' />
    [EnableEvent("DORBEFEN_ReasonGrp")]
    partial class ReasonGroupDataEventHandler : ApplicationDataEvent
    {
        /// <include file='PostSharp.xml' path='doc/logging' />
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is filled from what the form currently shows. A false result from
                // LoadToFormBeforeAdd cancels the add, and the document's ErrorDescription goes
                // into the message.
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, asNew: true);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a failed check does not let it proceed.
                // The error is logged and shown in a dialog as well.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                form.Freeze(false);
                // The form from the event info is a COM object, and releasing it in finally covers
                // both the success and the failure path.
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <include file='PostSharp.xml' path='doc/logging' />
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <include file='PostSharp.xml' path='doc/logging' />
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields because OnFormDataUpdateAfter reads this same form and document
                // later, in a separate event call.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, asNew: true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On a rejected update the form is released here and tempForm is cleared,
                    // while tempUdo stays set.
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // tempForm can still be null here if reading CurrentForm or an earlier step threw
                // before the assignment.
                if (tempForm != null)
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
        }

        /// <include file='PostSharp.xml' path='doc/logging' />
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is never frozen in the update-before path (and released there only when the
            // update is cancelled), yet it is unfrozen here on both the success and the error path.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                // Clearing tempForm after the release stops the next update from reusing a
                // released COM object.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }
        /// <include file='PostSharp.xml' path='doc/logging' />
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, asNew: true);
                // CanDelete on the document filled from the form decides whether removal is
                // allowed. A refusal cancels the delete with a fixed message that carries no
                // further detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <include file='PostSharp.xml' path='doc/logging' />
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IReasonGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonGroup);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, asNew: true);

                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is left unchanged. Any other mode is reset to OK mode, so the values
                // written by LoadToFormAfterLoad do not leave the form in an edited mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception ex)
            {
                // No SetBubbleEvent here: a failed load is shown on the status bar and logged, not
                // cancelled.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, showDialog: true, exception: ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <include file='PostSharp.xml' path='doc/logging' />
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for forms whose FormTypeEx equals the string passed to
            // EnableEvent. The == comparison is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonGrp";
        }
    }
}
