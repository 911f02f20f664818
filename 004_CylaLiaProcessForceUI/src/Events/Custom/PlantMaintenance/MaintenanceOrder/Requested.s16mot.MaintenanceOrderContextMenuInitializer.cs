using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderContextMenuInitializer
    {
        // The same field as in MaintenanceOrderContextMenuInitializer.cs, which stays out of the build
        // (it needs meter reading members not written yet); its records history menu fills it and the
        // screen's reading document lists read it. This copy goes once that file builds.
        internal static Dictionary<string, InspectionReadingData> InspectionReadingsData = new Dictionary<string, InspectionReadingData>();
    }
}
