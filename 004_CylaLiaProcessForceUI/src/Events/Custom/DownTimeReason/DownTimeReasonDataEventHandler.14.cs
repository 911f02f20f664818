/*
 * Handles data events for the down-time reason form. After a record loads, a reason bean reads the
 * form's values and writes back its after-load view. After a record is added, the grpCodCmb field
 * is cleared.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_DTReasonCodes")]
    class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from DORBEFEN_DTReasonCodes forms reach the handlers below.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }



        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
            var Form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the bean rewrites the form. The finally block
                // unfreezes it even when loading throws, so the form is never left frozen.
                Form.Freeze(true);
                IDownTimeReason downTimeReason = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_ODTSR) as IDownTimeReason;
                (downTimeReason as UIUDOBean).LoadFromForm(Form);
                (downTimeReason as UIUDOBean).LoadToFormAfterLoad(Form);
            }
            catch (Exception ex)
            {
                // A failure is reported through SetBubbleEvent with the exception text instead of
                // escaping the event handler.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                Form.Freeze(false);
            }
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value = String.Empty;
        }

    }
}
