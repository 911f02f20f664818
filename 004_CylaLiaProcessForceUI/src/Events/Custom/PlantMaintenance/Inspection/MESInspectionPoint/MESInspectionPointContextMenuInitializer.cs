/*
 * Hooks right-click events for DORBEFEN_MESInspPoint forms. The before and after overrides only
 * call the base ApplicationRightClickEvent methods and add no context-menu behaviour of their own.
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
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickAfter(ref eventInfo, BubbleEvent, formTypeEx);
        }
    }
}
