/*
 * Handles the inspection level form's data events: before add, update and delete, and after update
 * and load. Each handler creates an inspection level UDO through the factory, fills it from the
 * form, and lets it check or write values back, and a failed check cancels the event through
 * SetBubbleEvent(false, message). An update spans two calls: OnFormDataUpdateBefore stores the
 * form and UDO in tempForm and tempUdo, and OnFormDataUpdateAfter reuses and releases them, so the
 * before call must run first.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent, so both must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_InspectionLvl")]
    class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A fresh UDO is built for each add, so no state carries over between add events.
                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add, and the message carries the UDO's own
                // ErrorDescription.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception cancels the add as well as being logged, so a half-validated
                // document is never saved.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success, cancellation and error alike, so the form is always unfrozen
                // and its COM reference released.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }

        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals so OnFormDataUpdateAfter can write back to the
                // same form with the same object. This form is released here only when the update
                // is cancelled, because the after-update handler still uses it otherwise.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // Cancelling the update here means the after-update handler will not use
                    // tempForm, which is why it is released on the next line.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // A thrown exception cancels the update the same way a failed check does,
                // including releasing the stored form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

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
                // Errors here go to the status bar instead of a bubble event, so they do not
                // cancel the update that has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form stored by OnFormDataUpdateBefore on both the success and error
                // paths.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false CanDelete cancels the delete with a fixed message that gives no further
                // detail.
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
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionLevel) as IInspectionLevel;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad writes into the form, any mode other than view mode is
                // reset to OK mode, while view mode is left unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are only displayed and logged, since there is no event to cancel at
                // this point.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches this string are routed to the handlers
            // above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
        }
    }
}
