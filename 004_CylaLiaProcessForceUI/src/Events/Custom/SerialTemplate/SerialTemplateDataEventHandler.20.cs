/*
 * Checks and syncs the serial template form against a business object during SAP Business One form
 * data events. Each handler freezes the form, builds a fresh object through UdoFactoryClass and
 * reads the form into it. It then either writes the object back or vetoes the event through
 * SetBubbleEvent, using the object's ErrorDescription or the exception message. The update pair
 * shares state: OnFormDataUpdateBefore stores its object in the udo field and
 * OnFormDataUpdateAfter reuses it, so the after handler relies on the before handler having run.
 * HandleEvent limits all of this to forms whose FormTypeEx matches the template type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate {

    [EnableEvent("DORBEFEN_SerialTemplate")]
    internal partial class SerialTemplateDataEventHandler : ApplicationDataEvent {

        public SerialTemplateDataEventHandler() : base() {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try {
                // Freezing stops redraws while the object reads and writes many fields; the
                // finally block unfreezes even when a step throws.
                form.Freeze(true);
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result means the check before adding failed, so the add is cancelled and
                // the object's ErrorDescription is shown.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) {
                    SetBubbleEvent(isBubbleEvent: false, message: udo.ErrorDescription);
                } else {
                    SetBubbleEvent(isBubbleEvent: true);
                }
            } catch (System.Exception ex) {
                // Any exception also cancels the add, and its message is shown instead.
                SetBubbleEvent(isBubbleEvent: false, message: ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;

            try {
                form.Freeze(true);
                // This assigns the field rather than a local, so the same instance is still there
                // for OnFormDataUpdateAfter.
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(form)) {
                    SetBubbleEvent(isBubbleEvent: false, message: udo.ErrorDescription);
                } else {
                    SetBubbleEvent(isBubbleEvent: true);
                }
            } catch (System.Exception ex) {
                SetBubbleEvent(isBubbleEvent: false, message: ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;

            try {
                // There is no catch here, so exceptions propagate once the finally block has
                // unfrozen the form.
                form.Freeze(true);
                (udo as UIUDOBean).LoadToForm(form);

                try {
                    // Item throws when no "Load" source exists yet. The catch then creates it as a
                    // short number of length 5 and sets it, so only the first update on a form
                    // takes that path.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                } catch {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
            } finally {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as ISerialTemplate;

            try {
                form.Freeze(true);
                (udo as UIUDOBean).LoadFromForm(form);
                // Only a refusal sets the bubble flag; when deletion is allowed, the flag is left
                // untouched.
                if (!udo.CanDelete()) {
                    SetBubbleEvent(isBubbleEvent: false, message: udo.ErrorDescription);
                }
            } catch (System.Exception ex) {
                SetBubbleEvent(isBubbleEvent: false, message: ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;

            try {
                form.Freeze(true);
                // This local shadows the field, so a record load never changes the object kept for
                // the update pair.
                ISerialTemplate udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_SerialTemplate) as ISerialTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
            } catch (System.Exception ex) {
                SetBubbleEvent(isBubbleEvent: false, message: ex.Message);
            } finally {
                form.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // string.Equals here is an exact, case-sensitive match, so any other form type is
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_SerialTemplate");
        }
    }
}
