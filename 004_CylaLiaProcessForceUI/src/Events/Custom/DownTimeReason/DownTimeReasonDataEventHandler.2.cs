/*
 * Handles data events for the downtime reason code form: after a record loads, it creates a
 * downtime reason document, fills it from the form and writes it back with its after-load state;
 * after an add, it empties the grpCodCmb field.
 */
using System;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns false for any form whose extended type differs from the attribute's string.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Paired with the finally block, so the form is unfrozen even when loading throws.
                form.Freeze(true);
         
                var dtRC = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DowntimeReasonCode) as IDownTimeReason;
                (dtRC as API.Core.UIUDOBean).LoadFromForm(form);
                (dtRC as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception er)
            {
                // A load failure stops the event from bubbling and passes on the exception
                // message.
                SetBubbleEvent(false, er.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as SAPbouiCOM.EditText).Value = string.Empty;
        }
    }


}
