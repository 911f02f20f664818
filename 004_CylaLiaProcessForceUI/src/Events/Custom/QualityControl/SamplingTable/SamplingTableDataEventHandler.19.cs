/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_SamplingTbl". Before add, update and
 * delete, it builds a sampling-table document from the factory and fills it from the form. It
 * cancels the event through SetBubbleEvent with a translated message when the document's check
 * fails or an exception is thrown. After load and after update, it writes the document's values
 * back into the form. Update is split across two calls: the before-handler stores the form and
 * document in fields that the after-handler reads, so the after-handler depends on the
 * before-handler having run for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    /// <summary>
    /// The attribute key is the same string that HandleEvent compares against FormTypeEx.
    /// </summary>
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // The add is cancelled only when LoadToFormBeforeAdd returns false, and the
                // message carries the document's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception while building or reading the document also cancels the add, so a
                // failure blocks saving instead of letting it through.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing and releasing the form's COM reference sit in finally, so both happen
                // on success, on cancellation and on exception.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a field rather than a local because OnFormDataUpdateAfter
                // reuses this same form and document, which is also why the form is not released
                // here.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// These fields are shared between the update before and after handlers. They stay null
        /// until the first update-before runs, and each later update-before overwrites them.
        /// </summary>
        ISamplingTable tempUdo = null;
        Form tempForm = null;

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The event is already past its before stage, so a failure here is only shown on
                // the status bar and does not cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no error detail.
                if (!((IUDOBean)tempUdo).CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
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
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode keeps that mode. Any other form is set to OK mode, so the
                // values written by LoadToFormAfterLoad do not leave it showing unsaved changes.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive comparison, so events from any other form type are
            // not handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
