/*
 * Handles the add, update, delete and load data events of the inspector group form. Each handler
 * creates an InspectorGroup document through the factory with an empty code and fills it from the
 * form. It then lets that document validate the data or write values back onto the form. Failures
 * cancel the event with a translated message and are registered with the exception handler. Add,
 * delete and load keep the form local, freeze it while working, and always unfreeze and release it
 * in finally. Update is split in two: the Before handler stores the form and document in tempForm
 * and tempUdo, and the After handler reuses them, so the two must run as a pair for the same form.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Documents.General;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using CylaLia.ProcessForce.UI.Items.General;
using NLog.Targets;
using PostSharp.Patterns.Diagnostics;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.AddOn;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.LinkingObjectsLevels;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup {
    [EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent {
        [Log(AttributeExclude = true)]
        public InspectorGroupDataEventHandler() : base() {
        }

        /// <summary>
        /// Cancels the add when the document rejects the data read from the form. Otherwise the
        /// event passes on untouched.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                // A false result means the document refused the data, and its ErrorDescription
                // becomes part of the cancellation message.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex) {
                // An exception while reading or checking the form also cancels the add, so the
                // record is not saved on a failed check.
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally {
                // These steps run after an exception too, so the form is not left frozen and its
                // COM reference is freed.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Left empty because nothing has to happen after an add.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                // The form and UDO are kept in fields rather than released, because
                // OnFormDataUpdateAfter reuses both to write the saved values back; this handler
                // neither freezes the form nor releases it unless the update is cancelled.
                this.tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                ((UIUDOBean)this.tempUdo).LoadFromForm(this.tempForm, true);
                // On rejection the form is released and the field cleared at once, because the
                // update is cancelled here.
                if (!((UIUDOBean)this.tempUdo).LoadToFormBeforeUpdate(this.tempForm)) {
                    this.SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                    this.tempForm = null;
                }
            }
            catch (Exception ex) {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The null check covers an exception thrown before tempForm was assigned or after
                // the release above had already cleared it.
                if (this.tempForm != null) {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                    this.tempForm = null;
                }
            }
        }

        /// <summary>
        /// Relies on the fields set by OnFormDataUpdateBefore, so it must not run without that call
        /// first. tempForm is cleared at the end, while tempUdo stays set.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                ((UIUDOBean)this.tempUdo).LoadToForm(this.tempForm);
                this.tempForm.Freeze(false);
            }
            catch (Exception ex) {
                // Unfreezes here as well, because the Freeze(false) in the try is skipped when
                // LoadToForm throws.
                this.tempForm.Freeze(false);
                // The update has already been saved, so the error is shown on the status bar
                // instead of cancelling the event.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.tempForm);
                this.tempForm = null;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                IInspectorGroup inspectorGroup = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                ((UIUDOBean)inspectorGroup).LoadFromForm(form, true);
                // When CanDelete is false the delete is cancelled with a fixed message that
                // carries no detail.
                if (!inspectorGroup.CanDelete())
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex) {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                IInspectorGroup udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectorGroup);
                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                // Switching to OK mode keeps the freshly loaded record from showing as changed,
                // while a form in view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex) {
                // A load error is reported on the status bar and the event is not cancelled.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            // Exact, case-sensitive match on the form type, so the handler answers only for the
            // inspector group form.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
