/*
 * Handles menu clicks from the planning costing operation details context menu, but both the
 * before and after overrides are empty, so no click is acted on here.
 */
using CylaLia.Core.SDK.Controllers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Controllers.Production;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.Common.Data;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// BubbleEvent is passed by value, so assigning it here would not reach the caller.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {            
        }
    }
}
