/*
 * Registers right-click handlers for the inspection point form whose before and after methods are
 * both empty, so right-clicks on that form pass through with no added menu entries or checks.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
