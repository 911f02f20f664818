/*
 * Handles data events of the acceptance quality limit form in the SAP Business One UI. Before an
 * add, update or delete, it builds a document object from the form's current values through the
 * UDO factory and asks that object whether the action may go ahead. When the object says no, or
 * anything throws, it cancels the event with a translated message. After a load, the same round
 * trip lets the document write its values back into the form. Update is split across two callbacks
 * that share the form and document through instance fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    internal partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document copies the form's values and checks them before the add. A false result
        /// cancels the add and shows the document's own error description.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing during the reads and writes. The finally block
                // unfreezes and releases the COM form on every path, including cancellation and
                // exceptions.
                tempForm.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, so a failure during validation does not let
                // the record be saved. The error is shown and then registered.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// This runs without freezing the form. On success the form stays unreleased in the field
        /// so that OnFormDataUpdateAfter can write the document's values back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one stores the form and document in fields
                // instead of locals. OnFormDataUpdateAfter reads them back, so the form is released
                // here only when the update is cancelled and that handler does not run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                // An exception is treated like a failed check: the update is cancelled and the
                // form stored in the field is released.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// After a successful update, this writes the document built in OnFormDataUpdateBefore back
        /// into the form. Both the success and failure paths then release the form held in the
        /// field, so the field should not be used again until the next OnFormDataUpdateBefore sets
        /// it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
                // The update has already happened, so a failure here cannot cancel it and is only
                // reported on the status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The delete goes through only when the document, filled from the form, returns true from
        /// CanDelete. Otherwise it is cancelled with a fixed message that carries no detail.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and then writes back through
        /// LoadToFormAfterLoad. Any mode other than view mode is then set to OK, so the freshly
        /// loaded record is shown as unchanged.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.UDO_AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // A load has nothing left to cancel, so errors go to the status bar instead of
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals this exact string, compared case-sensitively, are
            // handled; data events of every other form are passed over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
