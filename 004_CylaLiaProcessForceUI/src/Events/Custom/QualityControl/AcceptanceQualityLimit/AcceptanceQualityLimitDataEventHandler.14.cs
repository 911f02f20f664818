/*
 * Handles the data events of forms whose type is "DORBEFEN_AccQualLmt" by building an acceptance
 * quality limit document and syncing it with the form. Before add, before update and before delete
 * each fill a fresh document from the form, then let the document validate it. A failed check or
 * any exception calls SetBubbleEvent(false, ...), which cancels the operation and shows a
 * translated message. After load writes the document back into the form and then fixes the form
 * mode. Update is split across two calls that share a form and a document through fields. Every
 * path releases the form COM object once the work is done.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using PostSharp.Patterns.Diagnostics;
using System;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// HandleEvent compares FormTypeEx against this same literal.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
    class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        [ExtremeLog(LoggingLevel.Handled)]
        public AcceptanceQualityLimitDataEventHandler() : base()
        {
        }

        [ExtremeLog(LoggingLevel.Handled)]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is taken before the try block so that finally can unfreeze and release it
            // whatever happens inside.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freeze(true) suspends form redraw while the document reads and writes values,
                // and finally always calls Freeze(false).
                form.Freeze(true);

                // A new document of type CT_QCTAQL is created for each event, so no state carries
                // over between adds.
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_QCTAQL);

                (udo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd returns false to reject the add, and the document's
                // ErrorDescription is then put into the cancel message.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so a failure while reading the form never
                // lets the record be added.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing comes before the release because the release ends this handler's use
                // of the form.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        [ExtremeLog(LoggingLevel.Handled)]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [ExtremeLog(LoggingLevel.Handled)]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Update Before and Update After share this form and document through fields, so
                // After runs against whatever Before stored last. The form is released here only
                // when the update is cancelled, because After then does not run.
                tempForm = businessObjectInfo.CurrentForm;

                // The document is stored in a field so that OnFormDataUpdateAfter can write this
                // same document back into the form.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_QCTAQL) as IAcceptanceQualityLimit;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // A rejected update keeps nothing for the After step, so the stored form is
                    // released at once.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The exception path also releases the form, because the update is cancelled and
                // the After step will not run.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [ExtremeLog(LoggingLevel.Handled)]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Freeze(false) is repeated in the catch block so the form is not left frozen when
                // LoadToForm throws.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This release pairs with the Before step, which keeps the form only when the
                // update goes ahead.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        [ExtremeLog(LoggingLevel.Handled)]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_QCTAQL);

                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete is false, the delete is cancelled with a fixed message that
                // carries no error detail.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [ExtremeLog(LoggingLevel.Handled)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.CT_QCTAQL);

                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);

                // Unless the form is in view mode, it is set to OK mode after the values are
                // written. A view-mode form keeps its mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // After a load there is nothing to cancel, so the error goes to the status bar
                // instead of SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [ExtremeLog(LoggingLevel.Handled)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This returns true only for the form type given in EnableEvent, and false for every
            // other form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
