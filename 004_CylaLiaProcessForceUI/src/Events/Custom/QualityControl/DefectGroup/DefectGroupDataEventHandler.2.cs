/*
 * Handles SAP Business One form data events for the DORBEFEN_DefectGrp form by checking a defect
 * group document against the form and keeping the two in step. Each handler asks the factory for a
 * new defect group document, fills it from the form, and then runs a check or refresh for that
 * step. A failed check in a before-event cancels the event through SetBubbleEvent with a
 * translated message. Update is split across two events: OnFormDataUpdateBefore stores the form
 * and document in the shared fields tempForm and tempUdo, and OnFormDataUpdateAfter reuses and
 * releases them, so it relies on the before-handler having run first.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup;
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.DefectGroup
{
    [EnableEvent("DORBEFEN_DefectGrp")]
    partial class DefectGroupDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only this exact form type returns true, so data events from other forms never reach
            // the handlers below.
            bool isDefectGrp = businessObjectInfo.FormTypeEx == "DORBEFEN_DefectGrp";
            return isDefectGrp;
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads from and writes to
                // it. The finally block unfreezes the form and releases its COM reference even
                // when an exception is thrown.
                form.Freeze(true);
                IDefectGroup header = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_DefectGrp);
                (header as UIUDOBean).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // ErrorDescription is placed inside the translated add error.
                if (!(header as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",(header as IUDOBean).ErrorDescription));
            }
            catch (Exception ec)
            {
                // An exception also cancels the add, so a failure while loading from the form does
                // not let the add go ahead.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ec.Message));
                ExceptionHandler.RegisterError(ec.Message, true, ec);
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter writes this same document back to this same form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_DefectGrp) as IDefectGroup;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IUDOBean).ErrorDescription));
                    // The form is released here only on failure paths. On success it stays live
                    // for OnFormDataUpdateAfter, which releases it in its finally block.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ec)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ec.Message));
                ExceptionHandler.RegisterError(ec.Message, true, ec);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Pushes the document stored by the before-update step back into the form. Errors are
            // shown on the status bar and nothing is cancelled, because this handler runs after
            // the update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ec)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ec.Message);
                ExceptionHandler.RegisterError(ec.Message, true, ec);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }


        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IDefectGroup header = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_DefectGrp);
                (header as UIUDOBean).LoadFromForm(form, true);
                // Deletion is cancelled whenever CanDelete returns false, and the message carries
                // no detail text.
                if (!header.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ec)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ec.Message));
                ExceptionHandler.RegisterError(ec.Message, true, ec);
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
                IDefectGroup header = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_DefectGrp);
                (header as UIUDOBean).LoadFromForm(form, true);
                (header as UIUDOBean).LoadToFormAfterLoad(form);
                // After values are written in, a form not in view mode is set to OK mode, while a
                // view-mode form keeps its read-only mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception ec)
            {
                // Load errors are only displayed and logged, since this handler never calls
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ec.Message);
                ExceptionHandler.RegisterError(ec.Message, true, ec);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
