// The inspection reading screen's control states, which its initializer (InspectionReadingForm) and
// data handler (InspectionReadingDataEventHandler.27) set and no file of the first commit holds;
// written from its callers, as the manufacturing order's UISetFormByStatus: a closed reading
// (U_Status CL) is locked, a started one leaves the screen's items as its handlers set them.
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading
{
    public partial class InspectionReading
    {
        public static void UISetFormControls(Form form, IInspectionReading inspectionReading)
        {
            if (inspectionReading.U_Status != Common.InspectionReadingStatus.Closed)
                return;
            UI.Tools.FormTools.DisableEditableItems(form);
        }
    }
}
