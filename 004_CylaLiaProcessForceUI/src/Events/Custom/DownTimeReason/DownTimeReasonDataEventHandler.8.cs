/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_DTReasonCodes". After a record
 * loads, it creates a down-time reason document through the factory, reads the form into it, then
 * writes it back, with the form frozen meanwhile. After an add, it empties the grpCodCmb field.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason {
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonDataEventHandler : ApplicationDataEvent {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            // Only this exact form type string reaches the handlers below.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                Form form = businessObjectInfo.CurrentForm;
                try {
                    // The finally block unfreezes the form even when loading fails.
                    form.Freeze(true);
                    IDownTimeReason downTimeReason = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_DTReasonCodes) as IDownTimeReason;
                    (downTimeReason as UIUDOBean).LoadFromForm(form);
                    (downTimeReason as UIUDOBean).LoadToFormAfterLoad(form);
                } catch (Exception ex) {
                    // Load errors are reported through SetBubbleEvent with the exception message
                    // rather than thrown.
                    SetBubbleEvent(false, ex.Message);
                    return;
                } finally {
                    form.Freeze(false);
                }
            } catch (Exception error) {
                throw error;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            // If grpCodCmb is not an EditText, the cast gives null and setting Value throws.
            try {
                (businessObjectInfo.CurrentForm.Items.Item(@"grpCodCmb").Specific as EditText).Value = string.Empty;
            } catch (Exception error) {
                throw error;
            }
        }
    }
}
