/*
 * Overrides the before and after menu-click hooks, but each override only passes the event and
 * bubble flag to the base ApplicationContextMenuEvent, so it adds no behaviour.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Lamar.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [ExtremeDebugLog]
        [ExtremeWarningLog]

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Since menuEvent is passed by ref, changes the base makes to the event reach the
            // caller.
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }
        [ExtremeDebugLog]
        [ExtremeWarningLog]

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
        }
    }
}
