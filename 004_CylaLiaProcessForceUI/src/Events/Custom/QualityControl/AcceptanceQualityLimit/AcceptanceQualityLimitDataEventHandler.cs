/*
 * Validates and refreshes the acceptance quality limit form in response to SAP Business One form
 * data events for form type "DORBEFEN_AccQualLmt". Each handler creates a fresh document object
 * from the factory, fills it from the form with LoadFromForm, and then either runs a check or
 * writes values back to the form. Before-events stop the action by calling SetBubbleEvent(false)
 * with a translated message. Update is split across two calls that share the tempForm and tempUdo
 * fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for the same form.
 */
using CylaLia.Core.Exceptions;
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
    partial class AcceptanceQualityLimitDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Stops the add when the document built from the form fails LoadToFormBeforeAdd, showing
        /// the translated add error with the document's ErrorDescription; any exception stops the
        /// add the same way and is also registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while values move between the form and
                // the document; the finally block unfreezes the form and releases its COM
                // reference on every exit, including both early returns.
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AcceptanceQualityLimit);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // LoadToFormBeforeAdd may also write values back to the form, which is why it
                // takes the form, and a false result means the add must not go ahead.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// On success the form and the document stay in the fields, unreleased, so that
        /// OnFormDataUpdateAfter can write them back; on a failed check or an exception the update
        /// is stopped and the form reference is released here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AcceptanceQualityLimit) as IAcceptanceQualityLimit;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Relies on tempForm and tempUdo set by OnFormDataUpdateBefore, so that handler must run
        /// first for the same form; the form is released here once it is written back.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The document state prepared before the update is written back to the form; the
            // finally block releases tempForm whether or not this succeeds.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception Ex)
            {
                tempForm.Freeze(false);
                // An after-event can no longer be cancelled, so a failure is only reported on the
                // status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Stops the delete with a translated message when the document built from the form reports
        /// that CanDelete is false; an exception stops it with the delete error and is registered.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AcceptanceQualityLimit);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if(!udo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a record loads, the document reads the form and then pushes its after-load values
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAcceptanceQualityLimit udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_AcceptanceQualityLimit);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Any form not in view mode is set to OK mode, so the writes just made by
                // LoadToFormAfterLoad do not leave the form showing pending changes; view mode is
                // kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception Ex)
            {
                // Load failures are only shown on the status bar and registered, because this
                // after-event cannot be cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Limits this handler to forms whose FormTypeEx equals the same id given in the
        /// EnableEvent attribute, so events from any other form type are not handled here.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_AccQualLmt";
            return result;
        }
    }
}
