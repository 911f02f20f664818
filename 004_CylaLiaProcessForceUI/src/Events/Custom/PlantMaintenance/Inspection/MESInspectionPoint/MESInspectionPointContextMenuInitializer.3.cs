/*
 * Registers a right-click handler for the same form type as the menu handler, but both the before
 * and after callbacks are empty, so it adds nothing to right-clicks on that form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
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
