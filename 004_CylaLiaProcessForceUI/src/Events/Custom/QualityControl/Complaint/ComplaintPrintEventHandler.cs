/*
 * Supplies the layout key when a complaint form is printed, so the print layout is bound to the
 * open complaint. HandleEvent limits this to forms of type "DORBEFEN_Complaint". Before the layout
 * key is used, the handler loads the complaint from the form and passes its DocEntry as the key.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Complaint;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Complaint
{
    [EnableEvent("DORBEFEN_Complaint")]
    public class ComplaintPrintEventHandler : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            var complaint = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.oComplaint) as IComplaint;
            // The event goes ahead unless loading the complaint fails below.
            BubbleEvent = true;
            var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
            try
            {
                complaint.LoadFromForm(form);
                eventInfo.LayoutKey = complaint.DocEntry.ToString();
            }
            catch
            {
                // If the complaint cannot be loaded or its DocEntry cannot be read, the layout key
                // request is cancelled.
                BubbleEvent = false;
            }
        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            // Layout key events from forms of any other type are not handled here.
            return CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_Complaint";
        }
    }
}
