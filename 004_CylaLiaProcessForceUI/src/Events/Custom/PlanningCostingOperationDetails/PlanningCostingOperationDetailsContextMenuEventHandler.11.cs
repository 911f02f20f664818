/*
 * Overrides both menu click hooks of the base context menu event with empty bodies, so clicks
 * routed here run no custom code before or after.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers.ToolBar;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region Event Handler
        /// <summary>
        /// BubbleEvent is a by-value bool, so setting it here would not reach the caller.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        #endregion
    }
}
