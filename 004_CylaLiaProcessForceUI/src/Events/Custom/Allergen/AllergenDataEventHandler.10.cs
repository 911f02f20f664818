/*
 * Handles SAP Business One data events for forms of type DORBEFEN_Allergen. Before an add, update
 * or delete, each handler builds an allergen document from the form and checks it. If the check
 * fails or throws, the handler shows a status-bar error, registers exceptions, and cancels the
 * event with SetBubbleEvent(false). An update spans two events: OnFormDataUpdateBefore stores the
 * form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reads them back. So the
 * before-event must run first for the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen {

    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent {
        public AllergenDataEventHandler() : base() { }
        /// <summary>
        /// The inner catch reports the error and cancels the add. The outer finally unfreezes the
        /// form even if that error handling itself throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                try {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptAllergen) as IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // A false result from LoadToFormBeforeAdd vetoes the add, and the document's
                    // ErrorDescription becomes the message.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) {
                        Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                } catch (Exception ex) {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {

            try {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter reuses
                // the same document and form once the update has run. Unlike add and delete, this
                // step does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptAllergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            } catch (Exception ex) {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// This relies on tempForm and tempUdo set by the preceding OnFormDataUpdateBefore. Errors
        /// here are only reported, because the update has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {

            try {
                // Any exception from adding the "Load" user data source is ignored, so the code
                // still goes on to write the document back and set the value below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            } catch (Exception) { }
            try {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called on both the success and the failure path, since there is
                // no finally block.
                tempForm.Freeze(false);
            } catch (Exception ex) {
                tempForm.Freeze(false);
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try {
                // "Load" is set to "1" only after LoadToForm has run, and any failure here is also
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            } catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                try {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptAllergen) as IAllergen;
                    (udo as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides whether the record may be removed. A false result cancels
                    // the delete and shows ErrorDescription.
                    if (!udo.CanDelete()) {
                        Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                } catch (Exception ex) {
                    Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            } finally {
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            var form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ptAllergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);

                (udo as UIUDOBean).LoadToForm(form);

                // After LoadToForm writes the values back, a form in any mode other than view is
                // put into OK mode. A form in view mode is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            } catch (Exception ex) {
                Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // The form type string is the same one named in the EnableEvent attribute, so events
            // from any other form type are not handled.
            var answer = (businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen");
            return answer;
        }
    }
}
