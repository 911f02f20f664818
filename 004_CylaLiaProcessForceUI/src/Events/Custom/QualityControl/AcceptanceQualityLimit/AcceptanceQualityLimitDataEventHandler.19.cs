/*
 * Checks and prepares records on forms of type DORBEFEN_AccQualLmt as they are added, updated,
 * deleted and loaded. Each handler builds a fresh acceptance quality limit document from
 * UdoFactoryClass and fills it from the form with LoadFromForm. The handler then has that document
 * validate the data or write values back to the form. A failed check before add, update or delete
 * calls SetBubbleEvent(false, ...) with a translated message, which cancels the action. The update
 * handlers share tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter for the same update.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    [Log]
    internal partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        public AcceptanceQualityLimitDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, LoadToFormBeforeAdd writes prepared values back into the form. If it
        /// returns false, the add is cancelled and the document's ErrorDescription is put into the
        /// translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze stops the form redrawing while values are copied. Whatever happens,
                // the finally block unfreezes the form and releases its COM reference.
                form.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add and puts its message into the same translated
                // text before it is registered.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Only the checking and preparing happen here. Copying the document back into the form
        /// happens later in OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the object are kept in fields so that OnFormDataUpdateAfter can
                // write back into the same form. For that reason this form is released here only
                // when the update is cancelled and that handler does not run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the document's ErrorDescription in the
                // message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This handler reads tempUdo and tempForm as OnFormDataUpdateBefore left them. It copies
        /// the document's values into that form, then unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // Unlike the before handlers, this one shows an error on the status bar and does
                // not cancel through SetBubbleEvent.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // tempForm is released here whether the copy succeeded or failed.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                // CanDelete makes the decision. A false result cancels the delete with a fixed
                // translated message that carries no error detail.
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad writes values into the form from the document,
        /// which was filled from that same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit tempUdo = UdoFactoryClass.CreateDocument(objectType: ObjectTypes.AcceptanceQualityLimit);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is set to OK mode, and view mode is left
                // unchanged.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // A load error is only shown on the status bar and registered. This handler does
                // not call SetBubbleEvent.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Returns true only when the form's FormTypeEx is exactly DORBEFEN_AccQualLmt, the same
        /// string given in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
