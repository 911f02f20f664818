/*
 * Handles data events of the complaint group form: before add, update and delete it builds a
 * complaint group document from the form's contents and cancels the event with a translated
 * message when that document rejects it, while after add and after load it adjusts the form's
 * controls and mode. Each handler creates its own document through the factory, except the update
 * pair, which shares the tempForm and tempUdo fields: the before-update handler fills them and the
 * after-update handler reads them, so the two must run in that order for the same form. Most
 * handlers freeze the form while working, then unfreeze it and release the COM form reference in a
 * finally block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    partial class ComplaintGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suppresses redraws while the document reads and writes form items, and
                // the finally block undoes it even when loading throws.
                form.Freeze(true);
                IComplaintGroup doc = UdoFactoryClass.CreateDocument(ObjectTypes.ComplaintGroup);
                (doc as UIUDOBean).LoadFromForm(form);
                // A false result cancels the add by passing false to SetBubbleEvent, with the
                // document's ErrorDescription placed inside the translated add-error text.
                if (!(doc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", doc.ErrorDescription));
                }

            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, so a failure while reading the form never
                // lets the record be saved.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
            
        }
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a successful add, the three checkbox items CustCbx, SuppCbx and IntCbx are
                // enabled again.
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields instead of locals so
                // OnFormDataUpdateAfter can write the same document back into the same form. The
                // form is released here only when the update is cancelled; otherwise the after
                // handler releases it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(ObjectTypes.ComplaintGroup);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing happens on both the success and the error path because the finally
                // block only releases the form.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Released in every case, ending the use of the form stored by
                // OnFormDataUpdateBefore.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup doc = UdoFactoryClass.CreateDocument(ObjectTypes.ComplaintGroup);
                (doc as UIUDOBean).LoadFromForm(form);
                // CanDelete decides on the document loaded from the form, and a refusal cancels
                // the delete with a fixed message that carries no error details.
                if (!doc.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup doc = UdoFactoryClass.CreateDocument(ObjectTypes.ComplaintGroup);
                (doc as UIUDOBean).LoadFromForm(form);
                (doc as UIUDOBean).LoadToFormAfterLoad(form);
                // A form not in view mode is put into OK mode, the state of an unchanged record,
                // after LoadToFormAfterLoad has written its values. A form in view mode keeps that
                // mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors only go to the status bar and the error log, and the load event
                // itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison with the same form type that the EnableEvent
            // attribute names.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
