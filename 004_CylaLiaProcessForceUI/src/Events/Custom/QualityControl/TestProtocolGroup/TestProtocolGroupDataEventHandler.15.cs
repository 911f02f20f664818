/*
 * Keeps a test protocol group document in step with forms of type DORBEFEN_TestPrclGrp during add,
 * update, delete and load events. Each handler builds a fresh document through the factory and
 * fills it from the form with LoadFromForm. In the before events, a rejecting check or any
 * exception cancels the event through SetBubbleEvent with a translated message. Update is split in
 * two: the before handler stores the form and document in the shared fields tempForm and tempUdo,
 * and the after handler reads them to write the document back to the form.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolGroup {
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TestPrclGrp")]
    partial class TestProtocolGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent {
        /* Events */
        public TestProtocolGroupDataEventHandler() { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try {
                // The form stays frozen while the document reads and prepares it, and the finally
                // block unfreezes it on pass, rejection or exception.
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup.ITestProtocolGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                // A false result cancels the add and puts the document's ErrorDescription into the
                // message; if nothing calls SetBubbleEvent, the add goes ahead.
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormBeforeAdd(form)) {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ((CylaLia.ProcessForce.API.Core.IUDOBean)udo).ErrorDescription }));
                }
            } catch (Exception e) {
                // An exception also cancels the add, so data that was never checked is not saved;
                // the error is shown and also registered.
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                // Both values go into shared fields so that OnFormDataUpdateAfter works on this
                // same form and document instance.
                SAPbouiCOM.Form form = tempForm = businessObjectInfo.CurrentForm;

                var udo = tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                // A false result cancels the update and reports the document's ErrorDescription.
                if (!((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormBeforeUpdate(form)) {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ((CylaLia.ProcessForce.API.Core.IUDOBean)udo).ErrorDescription }));
                }
            } catch (Exception e) {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            try {
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (Exception e) {
                tempForm.Freeze(false);
                // The update has already happened, so an error here can only go to the status bar
                // and be registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup.ITestProtocolGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                // CanDelete decides whether the record may be removed; a refusal cancels with a
                // fixed message that carries no detail.
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)udo).CanDelete()) {
                    base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            } catch (Exception e) {
                base.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup.ITestProtocolGroup udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestProtocolGroup);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadFromForm(form, true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)udo).LoadToFormAfterLoad(form);
                // View mode is left as it is so a read-only form does not become editable; any
                // other mode is set to OK, which marks the loaded record as unchanged after
                // LoadToFormAfterLoad has written to it.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE) {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            } catch (Exception e) {
                // After a load there is no event to cancel, so errors only go to the status bar
                // and are registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            } finally {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo) {
            // Limits this handler to the one form type, the same value given in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == 
                "DORBEFEN_TestPrclGrp";
        }
    }
}
