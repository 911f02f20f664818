/*
 * Handles context-menu clicks for the planning costing operation details screen by doing nothing,
 * both before and after the click.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) { return; }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) { return; }
    }
}
