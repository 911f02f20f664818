/*
 * Handles the data events of the acceptance quality limit form: before add, update and delete, and
 * after load and update. Each handler gets a blank acceptance quality limit document from
 * UdoFactoryClass and fills it from the current form with LoadFromForm. It then runs a check or
 * writes data back to the form. When a check fails or an exception is thrown, the handler cancels
 * the event with SetBubbleEvent and a translated message. An update spans two calls that share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.AcceptanceQualityLimit
{
    [EnableEvent("DORBEFEN_AccQualLmt")]
    partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Freezes the form while the document is built and checked, and unfreezes and releases it
        /// in finally whether or not an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit acceptanceQualityLimit = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);
                (acceptanceQualityLimit as UIUDOBean).LoadFromForm(form, true);
                // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                // ErrorDescription becomes the message argument.
                if (!(acceptanceQualityLimit as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", acceptanceQualityLimit.ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                // An exception also cancels the add, so a partial load never goes through; the
                // error is shown in the bubble message and also registered.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Stores the form and the document in fields so that OnFormDataUpdateAfter can reuse them.
        /// Here the form is released only when the update is cancelled or throws; otherwise the
        /// after handler releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(this.tempForm);
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(this.tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Uses the document that OnFormDataUpdateBefore stored to write its data back to the
        /// stored form. Errors go to the status bar instead of cancelling the event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                // The form is unfrozen on both the success and the error path, since the finally
                // block only releases it.
                this.tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(this.tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit acceptanceQualityLimit = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);

                (acceptanceQualityLimit as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a message that takes
                // no argument, unlike the exception path below.
                if (!acceptanceQualityLimit.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception e)
            {
                // An exception cancels the delete as well, so a record is not deleted when its
                // check could not run.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, builds the document from the form and lets LoadToFormAfterLoad
        /// adjust the form. Errors are only reported, since there is nothing to cancel.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit acceptanceQualityLimit = UdoFactoryClass.CreateDocument("", ObjectTypes.AcceptanceQualityLimit);

                (acceptanceQualityLimit as UIUDOBean).LoadFromForm(form, true);
                (acceptanceQualityLimit as UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view, such as update mode after the form was filled, is
                // reset to OK mode; a form in view mode keeps its mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Matches the same form type id that the EnableEvent attribute gives, so only this
            // form's events reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
        }
    }
}
