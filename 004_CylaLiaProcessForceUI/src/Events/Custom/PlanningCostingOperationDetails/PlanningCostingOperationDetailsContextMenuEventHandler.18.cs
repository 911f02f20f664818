/*
 * Handles menu clicks for the planning costing operation details area, but both overrides have
 * empty bodies, so clicks get no extra work.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.UI.Events;

    [Log]
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before a menu click and leaves BubbleEvent as passed in.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
