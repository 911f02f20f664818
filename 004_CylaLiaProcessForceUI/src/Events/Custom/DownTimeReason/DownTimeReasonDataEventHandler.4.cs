/*
 * After a record loads on the DORBEFEN_DTReasonCodes form, builds a DORBEFEN_UDO_DT_CODES
 * document, fills it from the form and writes it back to the form; after a record is added, clears
 * the grpCodCmb field.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")] // DownTimeReason
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx matches this form type exactly are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is released in finally, so the form unfreezes even when loading
                // throws.
                form.Freeze(true);
                var operationTemplate = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_UDO_DT_CODES) as API.Documents.IDownTimeReason;
                (operationTemplate as API.Core.UIUDOBean).LoadFromForm(form);
                (operationTemplate as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                // Failures are not rethrown; they are reported through SetBubbleEvent with the
                // exception message.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            (businessObjectInfo.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value = "";
        }
    }
}
