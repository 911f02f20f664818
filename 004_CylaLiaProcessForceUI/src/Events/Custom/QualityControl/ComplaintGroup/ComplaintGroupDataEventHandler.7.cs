/*
 * Handles the data events of the form whose type is "DORBEFEN_ComplaintGrp": before add, after
 * add, before and after update, before delete, and after load. Most handlers build a complaint
 * group object from the factory, fill it from the form, and then let it check or rewrite the form.
 * A false result or an exception in a before-event cancels the event with a translated message.
 * The two update handlers share the form and object through fields, so the after-update handler
 * needs the before-update handler to have run first on the same instance.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    /// <summary>
    /// The event id here is the same string that HandleEvent compares against the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        public ComplaintGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The object fills itself from the form and then prepares the form for the add. A false
        /// return cancels the add and shows the object's own error description. Freezing stops
        /// redraws while fields change. The finally block unfreezes and releases the COM form on
        /// every path, including when an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                udo.LoadFromForm(form, true);
                if (!udo.LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e)
            {
                // An exception also cancels the add, so a failed check can never let the record be
                // saved.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, this turns the three checkbox items back on. With no catch, an
        /// exception still unfreezes and releases the form before it propagates.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// These fields are valid only between one before-update call and its matching after-update
        /// call on this instance.
        /// </summary>
        private SAPbouiCOM.Form tempForm;
        private IComplaintGroup tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the object read from it are kept in fields so that
                // OnFormDataUpdateAfter can write back the same object; that handler depends on
                // this one having run first on the same instance, so the form is released here
                // only when the update is cancelled and that handler does not run.
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                this.tempUdo.LoadFromForm(this.tempForm, true);
                if (!this.tempUdo.LoadToFormBeforeUpdate(this.tempForm))
                {
                    // Cancelling here means the after-update handler will not run for this update.
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(this.tempForm);
                }
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                Memory.ReleaseComObject(this.tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This writes the object captured before the save back onto the form once the
                // update has gone through.
                this.tempUdo.LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                this.tempForm.Freeze(false);
                // The record is already saved at this point, so an error is only shown in the
                // status bar and cannot cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releasing the form in finally means it is released on both the success and the
                // error path.
                Memory.ReleaseComObject(this.tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                udo.LoadFromForm(form, true);
                // The object filled from the form decides whether deletion is allowed. A refusal
                // cancels the delete with a fixed message that carries no detail.
                if (!udo.CanDelete())
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                udo.LoadFromForm(form, true);
                udo.LoadToFormAfterLoad(form);
                // Setting OK mode after LoadToFormAfterLoad keeps the loaded record from looking
                // edited. A form in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // A load error is only reported, because the load has already happened.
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
            // Only events from this form type are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
