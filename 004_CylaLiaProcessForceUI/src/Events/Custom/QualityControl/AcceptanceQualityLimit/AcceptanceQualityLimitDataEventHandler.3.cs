/*
 * Handles the data events of forms whose FormTypeEx is "DORBEFEN_AccQualLmt". For each event it
 * creates a new acceptance quality limit document from the factory, fills it from the form, and
 * lets it validate or rewrite the form. Add, delete and load each work on a local form reference,
 * freeze it while working and release it in a finally block. Update is split across two calls: the
 * before handler stores the form and document in shared members, and the after handler reuses
 * them, so the before handler has to run first. Failures either cancel the event through
 * SetBubbleEvent or show a status bar error, and are also passed to ExceptionHandler.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler() : base() { }

        /// <summary>
        /// Cancels the add, by setting the bubble event to false with a translated message, when
        /// LoadToFormBeforeAdd returns false or anything throws. The message carries the document's
        /// error description or the exception text.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                // A new document is created on every call, so nothing from an earlier event
                // affects this check.
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.poAcceptanceQualityLimit);

                (udo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is unfrozen and released in finally whether validation passed, failed
                // or threw.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and document are kept in shared members for OnFormDataUpdateAfter. On success
        /// the form is not released here because the after handler still needs it. It is released
        /// only when the update is cancelled or throws.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.poAcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Uses the members set by OnFormDataUpdateBefore to write the saved document back to the
        /// form, then unfreezes the form and releases it in finally. An error at this point can no
        /// longer cancel the update, so it is shown on the status bar instead.
        /// </summary>
        [Log]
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Cancels the delete when the document filled from the form returns false from CanDelete,
        /// or when loading it throws.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.poAcceptanceQualityLimit) as IAcceptanceQualityLimit;

                (udo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record is loaded, the document rewrites the form with LoadToFormAfterLoad. The
        /// mode is then set to OK unless the form is in view mode, so the form shows the loaded
        /// record as unchanged.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.poAcceptanceQualityLimit) as IAcceptanceQualityLimit;

                (udo as UIUDOBean).LoadFromForm(tempForm, true);

                (udo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Returns true only for forms whose FormTypeEx equals the value also given to EnableEvent.
        /// For every other form type it returns false.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
