/*
 * Handles a context menu click before and after it runs by overriding both hooks with empty
 * bodies, so clicks take no extra action here.
 */
#region REMARKS

#endregion

#region USING DIRECTIVES


using CylaLia.Core.UI.Events;

using PostSharp.Patterns.Diagnostics;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        #region METHODS

        /// <summary>
        /// BubbleEvent is passed by value, so nothing assigned to it here could reach the caller.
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
