/*
 * Handles menu-click events for the planning costing operation details form, but both the before
 * and after overrides have empty bodies and do nothing with the click.
 */
using CylaLia.Core.Common;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty body: overriding here replaces any base-class before-click logic with none.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
