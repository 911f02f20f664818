/*
 * Reacts to SAP Business One data events of the "DORBEFEN_DTReasonCodes" form. HandleEvent admits
 * only that form type. After a load, a down-time-reason document is created and its LoadFromForm
 * and LoadToFormAfterLoad run against the form. After an add, the "grpCodCmb" field is emptied.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.DownTimeReason
{
    [EnableEvent("DORBEFEN_DTReasonCodes")]
    internal class DownTimeReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the extended form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_DTReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suppresses redraws while the document updates the form; the finally
                // block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                var document = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DownTimeReason) as CylaLia.ProcessForce.API.Documents.IDownTimeReason;
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                // Errors are reported through SetBubbleEvent with the exception message instead of
                // being rethrown.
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
