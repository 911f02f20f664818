// The meter reading screen's control states, which its data handler (MeterReadingDataEventHandler.25)
// sets on a loaded reading and no file of the first commit holds; written from its callers, as the
// manufacturing order's UISetFormByStatus (FormTools.DisableEditableItems): a closed or canceled reading (U_Status CL, CN) is locked,
// other statuses leave the screen's items as its handlers set them.
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    public partial class MeterReading
    {
        public static void UISetFormControls(Form form, IMeterReading meterReading)
        {
            var status = meterReading.U_Status;
            if (status != MeterReadingStatus.Closed && status != MeterReadingStatus.Canceled)
                return;
            UI.Tools.FormTools.DisableEditableItems(form);
        }
    }
}
