/*
 * Defines the context-menu click handler for the planning costing operation details form; both
 * hooks pass control unchanged to ApplicationContextMenuEvent.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.Constants;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// No steps are added before or after the base calls, so clicks behave exactly as the base
        /// class handles them.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);
        }
    }
}
