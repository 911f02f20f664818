// The meter reading screen's control states, which its data handler (MeterReadingDataEventHandler.25)
// sets on a loaded reading and no file of the first commit holds; written from its callers, as the
// manufacturing order's UISetFormByStatus: a closed or canceled reading (U_Status CL, CN) is locked,
// other statuses leave the screen's items as its handlers set them.
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    public partial class MeterReading
    {
        public static void UISetFormControls(Form form, IMeterReading meterReading)
        {
            var status = Common.MeterReadingStatusConverter.ToStatus(meterReading.U_Status);
            if (string.IsNullOrEmpty(meterReading.U_Status) || (status != MeterReadingStatus.Closed && status != MeterReadingStatus.Canceled))
                return;
            for (int i = 0; i < form.Items.Count; i++)
            {
                SAPbouiCOM.Item item = form.Items.Item(i);
                if (item.Type == BoFormItemTypes.it_EDIT || item.Type == BoFormItemTypes.it_MATRIX || item.Type == BoFormItemTypes.it_COMBO_BOX)
                    item.Enabled = false;
            }
        }
    }
}
