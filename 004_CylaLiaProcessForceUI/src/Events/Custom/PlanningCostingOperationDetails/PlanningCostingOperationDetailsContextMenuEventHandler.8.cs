/*
 * Defines a context menu click handler for the planning costing operation details form. Its before
 * and after menu click overrides have empty bodies, so it adds no work around a menu click.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterials;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty body: nothing runs before a menu click is handled.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Empty body: nothing runs after a menu click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
