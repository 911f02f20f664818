/*
 * Registers right-click handlers for DORBEFEN_MESInspPoint forms, but both the before and after
 * hooks have empty bodies, so right-clicking that form runs no code from this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.General;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
