/*
 * Handles data events for forms whose FormTypeEx is DORBEFEN_AccQualLmt. Each handler builds a new
 * acceptance quality limit document through UdoFactoryClass. It copies the form's values into that
 * document with LoadFromForm, then lets the document check them or write them back through a
 * LoadToForm variant. Add, delete and load finish inside one call, freezing the form and releasing
 * it in a finally block. Update is split: the before-update handler stores the form and document
 * in shared fields, and the after-update handler reuses them to write back and release the form.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal partial class AcceptanceQualityLimitDataEventHandler:ApplicationDataEvent
    {
        /// <summary>
        /// When the document rejects the form's data, SetBubbleEvent(false, ...) stops the add and
        /// shows the translated add error with the document's ErrorDescription.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values are read and written; the finally block
                // unfreezes and releases the form even when an exception is thrown.
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_AccQualLmt);
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so data that could not be checked is not
                // saved; the error is then registered with its exception.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields, not locals, so the after-update
                // handler can reuse them; this form is not frozen here, and is released here only
                // when the update is cancelled, because the after-update step then does not run.
                tempForm = businessObjectInfo.CurrentForm;
                // The factory result is cast with as, so tempUdo is null if the factory returns
                // another type, and the next line then throws into the catch block.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_AccQualLmt) as IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Relies on tempForm and tempUdo having been set by OnFormDataUpdateBefore for this
            // same update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
            catch (System.Exception ex)
            {
                // No SetBubbleEvent call here: on failure the error is only shown on the status
                // bar and registered.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_AccQualLmt);
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides from the loaded data; false cancels the delete with a
                // translated message that carries no error detail.
                if (!udo.CanDelete())
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_AccQualLmt);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // After a record loads, any mode other than view is set to OK mode, so values
                // written by LoadToFormAfterLoad do not leave the form marked as changed; view
                // mode is kept as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported; nothing here cancels the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Accepts an event only when FormTypeEx equals DORBEFEN_AccQualLmt exactly, by
            // case-sensitive string comparison.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
