/*
 * Handles menu clicks through the ApplicationContextMenuEvent hooks, but does nothing either
 * before or after a click.
 */
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.EventArguments;
using CylaLia.Core.UI.Layout.Saving;
using CylaLia.ProcessForce.API.Items.Resources;
using CylaLia.Core.UI.UiV2.Binding.RightClick;
using CylaLia.Core.ProcessForce.Actions.Scheduling;
using CylaLia.ProcessForce.UI.Events.Custom.PlanningCosting.Actions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Empty body, so nothing is done or cancelled before the menu click goes ahead.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Empty body, so no follow-up work happens after the click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
    }
}
