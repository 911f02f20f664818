/*
 * Handles the data events of forms whose type is DORBEFEN_AccQualLmt by mirroring the form into a
 * fresh acceptance quality limit object and letting that object decide whether the event may
 * proceed. The add, update and delete handlers cancel through SetBubbleEvent with a translated
 * message when the object rejects the data or an exception occurs. Update is split across two
 * calls that share tempForm and tempUdo, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having filled them on the same instance. After a load, the object writes
 * its values back into the form and the form is returned to OK mode unless it is in view mode.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.OrmMetadata;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Common;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.ProcessForce.API.Documents.StandardOperation;
using System;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal partial class AcceptanceQualityLimitDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a new record is saved; the object validates the form data and may prepare
        /// the form, and a false result stops the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing hides the intermediate redraws while the object reads and rewrites form
                // items; the finally block always unfreezes, even when an exception is thrown.
                form.Freeze(true);

                // A new object is created for each event, so nothing carries over between calls to
                // this handler.
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    // The object's ErrorDescription is passed into the translated message so the
                    // user sees why the add was refused.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception exception)
            {
                // Any exception also cancels the add, so a record is never saved after a failed
                // check.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                // The form COM reference is released here on every path, since this handler keeps
                // no reference to it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// The form and object are kept in fields rather than locals because OnFormDataUpdateAfter
        /// reuses this same instance. For that reason the form is released here only when the
        /// update is cancelled and that handler does not run.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The object is built with the acceptance quality limit type and is used through
                // the IAcceptanceQualityLimit interface.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // On success tempUdo is kept, with the values it read from the form, for
                // OnFormDataUpdateAfter to write back.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false,
                        Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
        }

        /// <summary>
        /// Uses the tempForm and tempUdo set by OnFormDataUpdateBefore, so it only works when that
        /// handler ran first on this instance.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                // Unfreezing happens in both the try and catch branches, because the finally block
                // only releases the COM reference.
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                // An after-event can no longer be cancelled, so the error is shown on the status
                // bar rather than through SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides from the loaded data whether the record may be removed; false
                // cancels the delete.
                if (!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception exception)
            {
                // A failure during the check also cancels the delete, so the record stays in
                // place.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(
            ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // As in the other handlers, the form is read into a new object, which then writes
                // its post-load values back into the form.
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values into the form can change its mode, so the form is set back to OK
                // mode; view mode is left untouched so a read-only form stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                   form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                // Like the update-after case, load errors are reported on the status bar because
                // the load cannot be cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals DORBEFEN_AccQualLmt reach the
            // handlers above; any other form type returns false and is skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
