/*
 * Both menu-click hooks have empty bodies, so a menu click on the planning costing operation
 * details form triggers no extra work before or after it.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    using CylaLia.Core.UI.Events;

    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
