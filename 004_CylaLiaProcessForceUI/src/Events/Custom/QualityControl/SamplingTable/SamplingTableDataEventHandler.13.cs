/*
 * Runs the SAP Business One data events (add, update, delete, load) of the form type
 * "DORBEFEN_SamplingTbl" through a sampling table document made by UdoFactoryClass. Each handler
 * fills a new document from the form with LoadFromForm, then asks it to validate or write values
 * back. In the before events, a false result or an exception cancels the event through
 * SetBubbleEvent with a translated message, and exceptions are also passed to ExceptionHandler.
 * Update is split across two calls that share tempForm and tempUdo: OnFormDataUpdateBefore sets
 * them and OnFormDataUpdateAfter reads them, so the before call must come first.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler() : base() { }

        [AllowNull]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                    var tempUDOBean = udo as UIUDOBean;
                    tempUDOBean.LoadFromForm(form, true);
                    // A false result cancels the add, and the message carries the document's
                    // ErrorDescription.
                    if (!tempUDOBean.LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }

                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on success and on failure, so the form is never left frozen and its COM
                    // reference is released either way.
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace, so the outer handler adds
                // nothing to what callers see.
                throw;
            }
        }


        [AllowNull]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            // No work happens after an add, so the event passes through unchanged.
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        [AllowNull]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Both the form and the document are kept in shared members because
                    // OnFormDataUpdateAfter needs these same objects later.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable) as ISamplingTable;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result cancels the update, and the message carries
                    // tempUdo.ErrorDescription.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        [AllowNull]

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on the success path here and again in the catch block,
                    // so an exception from LoadToForm still unfreezes it.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // This runs after the update, so the error is only shown on the status bar and
                    // the update is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // This releases the form stored by OnFormDataUpdateBefore, so tempForm points
                    // to a released object until the next update-before call sets it again.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [AllowNull]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                    var tempUDOBean = udo as UIUDOBean;
                    tempUDOBean.LoadFromForm(form, true);
                    // If CanDelete returns false, the delete is cancelled with a fixed message
                    // that gives no detail.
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
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [AllowNull]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                    var tempUDOBean = udo as UIUDOBean;
                    tempUDOBean.LoadFromForm(form, true);
                    tempUDOBean.LoadToFormAfterLoad(form);
                    // Values written by LoadToFormAfterLoad could otherwise leave the form marked
                    // as changed, so it is reset to OK mode. A form in view mode keeps that mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }

                catch (Exception ex)
                {
                    // A load error is only shown to the user, and the loaded data stays on the
                    // form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [AllowNullAttribute]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is an exact, case-sensitive match against the same form id given in
            // EnableEvent, so other forms' data events are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
