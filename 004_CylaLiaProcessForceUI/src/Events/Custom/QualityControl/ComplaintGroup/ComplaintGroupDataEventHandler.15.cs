/*
 * Runs validation and form refresh around the add, update, delete and load data events of
 * complaint group forms. Each handler builds a complaint group object from the form's current
 * values and passes it back to the form. On add, update and delete, a failed check or an exception
 * cancels the event through SetBubbleEvent with a translated message. Update is split across two
 * events that share the tempForm and tempUdo fields. OnFormDataUpdateBefore fills them, and
 * OnFormDataUpdateAfter reuses and then releases them. HandleEvent decides which forms these
 * handlers apply to.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    using System;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_ComplaintGrp")]
    internal partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Copies the form into a new object and calls LoadToFormBeforeAdd. A false result cancels
        /// the add with udo.ErrorDescription, and an exception cancels it with the exception
        /// message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs even when the add was cancelled, so the form is never left frozen and
                // its COM reference is always released.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Re-enables the three check boxes after a successful add. There is no catch, so an
        /// exception propagates, but only after the finally block unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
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
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// The form and object go into fields rather than locals because OnFormDataUpdateAfter
        /// reads them. The form is released here only when the update is cancelled. Otherwise it is
        /// released after the update. Unlike the other handlers, this one does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGroup);
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm, true);
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore and pushes the object back
        /// onto the form. Failures are shown on the status bar instead of through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                this.tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Releases the form that OnFormDataUpdateBefore kept when it let the update
                // proceed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // When CanDelete returns false, the delete is cancelled with a fixed message that
                // carries no error detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Refreshes the form from a newly built object after a record loads. Errors are only shown
        /// on the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IComplaintGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OComplaintGroup);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // Forms in view mode keep that mode, and every other mode is set to OK after
                // loading.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly matches this string are handled, and the
            // comparison is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
