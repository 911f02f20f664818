/*
 * Handles data events of the quality control test protocol group form in SAP Business One. The
 * before-add, before-update, before-delete and after-load handlers each create a test protocol
 * group document from the factory, fill it from the form and then run a check or load step for
 * that phase. A failed check or an exception in a before handler cancels the event through
 * SetBubbleEvent with a translated message. Update is split in two: OnFormDataUpdateBefore stores
 * the form and document in the tempForm and tempUdo fields, and OnFormDataUpdateAfter reuses them,
 * so the two must run in that order.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup
{
    [EnableEvent("DORBEFEN_TestPrclGrp")]
    internal partial class TestProtocolGroupDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolGroupDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while the document reads and writes its items. The finally
                // block unfreezes it on success, on a rejected check and on an exception.
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestProtocolGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                // When LoadToFormBeforeAdd returns false, the add is cancelled and the document's
                // own ErrorDescription becomes part of the message.
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so the record is not saved after a check that
                // did not finish. The error is registered as well.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields, not locals, so that OnFormDataUpdateAfter can work on the same
                // form and document after the save.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestProtocolGroup);
                ((UIUDOBean)this.tempUdo).LoadFromForm(this.tempForm, true);
                if (!((UIUDOBean)this.tempUdo).LoadToFormBeforeUpdate(this.tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)this.tempUdo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)this.tempUdo).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                this.tempForm.Freeze(false);
                // The save has already happened at this point, so the event can no longer be
                // cancelled. The error is shown on the status bar instead.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestProtocolGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                // Whether the record may be deleted is decided by CanDelete alone. When it returns
                // false, the delete is cancelled with a fixed message that carries no detail.
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProtocolGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControlTestProtocolGroup);
                ((UIUDOBean)tempUdo).LoadFromForm(form, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(form);
                // After loading, any mode except view mode is set to OK mode, so the values
                // written by LoadToFormAfterLoad do not leave the form marked as changed. View
                // mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // An after-load event cannot be cancelled, so a failure is only reported on the
                // status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches this id, including case, are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrclGrp";
        }
    }
}
