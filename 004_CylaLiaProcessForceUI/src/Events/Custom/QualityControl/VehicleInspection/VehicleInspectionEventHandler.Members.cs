using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    partial class VehicleInspectionEventHandler
    {
        // The form's default size, read from its XML file when the form loads.
        private RectangleResizer resizer;
    }
}
