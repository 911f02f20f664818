/*
 * Registers right-click hooks for the same event tag as the menu handler, but both the before and
 * after hooks are empty, so right-clicking these forms changes no context menu entries here.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MESInspPoint")]
    class MESInspectionPointContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }

}
