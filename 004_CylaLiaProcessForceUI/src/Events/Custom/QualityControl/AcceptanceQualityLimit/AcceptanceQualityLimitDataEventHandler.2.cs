/*
 * Handles data events for forms of type "DORBEFEN_AccQualLmt". Each handler builds a fresh
 * acceptance quality limit document from the form with LoadFromForm and then calls the matching
 * method to check it or write it back to the form. A false result or an exception in a
 * before-event calls SetBubbleEvent(false) with a translated message, which stops the add, update
 * or delete. The update pair must run in order, because update-before stores the form and document
 * in fields that update-after reads and releases.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    /// <summary>
    /// The event name in the attribute matches the form type that HandleEvent accepts.
    /// </summary>
    [EnableEvent("DORBEFEN_AccQualLmt")]
    [Log]
    internal class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a new document and runs the before-add step. A false result blocks
        /// the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen until the finally block unfreezes and releases it on every
                // path, including errors.
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AccQualLmt);

                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                // False means the document rejected the add, so the event is cancelled.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }

            }
            catch (Exception ex)
            {
                // Any exception also cancels the add and is logged as well as shown.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Keeps the form and document in fields so that OnFormDataUpdateAfter can write the
        /// document back after the save. The form is released here only when the update is
        /// cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AccQualLmt) as IAcceptanceQualityLimit;

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                // On false, ErrorDescription explains the refusal and the form kept in the field
                // is released, since the update does not go ahead.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                DI.Tools.Memory.ReleaseComObject(tempForm);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document built in the before step back onto the form. The form is unfrozen
        /// and released even if this throws.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // The update-after handler unfreezes the form but never froze it; the form kept
                // in the field is released in the finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // After the update, an error can no longer cancel anything, so it is only shown on
                // the status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Refuses the delete when the document's CanDelete returns false. This uses a separate
        /// message from the one for exceptions.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AccQualLmt);

                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);

                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the document from the loaded form and lets it adjust the form after loading.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AccQualLmt);

                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Writing to the form may leave it looking changed, so the mode is reset to OK. A
                // form in view mode keeps view mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A failed load is only reported, since the load has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Only forms whose FormTypeEx is exactly "DORBEFEN_AccQualLmt" reach these handlers. The
        /// comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
