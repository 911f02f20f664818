using ContextMenuManager = CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu.ContextMenuManager;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspection
{
    partial class VehicleInspectionContextMenuInitializer
    {
        private ContextMenuManager _contextMenuManager;
        private static int Row;
        // The entries' UIDs (each also its caption's translation key), as the vehicle inspection's
        // context menu handler tells them apart.
        private const string AddActivity = "DORBEFEN_NewActivity";
        private const string ActivityReport = "DORBEFEN_RelatedActivities";
    }
}
