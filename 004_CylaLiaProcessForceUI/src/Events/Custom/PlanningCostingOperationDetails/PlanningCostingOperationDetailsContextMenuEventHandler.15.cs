/*
 * Overrides the before and after menu-click hooks of ApplicationContextMenuEvent with empty
 * bodies, so this class adds no behaviour of its own to menu clicks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.DB;
using CylaLia.ProcessForce.UI.Events.Helpers.ContextMenu;
using CylaLia.ProcessForce.UI.Events.MenuEventHandle;
using CylaLia.BaseLayer.Core.Localization;
using CylaLia.Core.UI.UserForm;
using CylaLia.Core.UI.Extensions;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    [extreeme]
    public class PlanningCostingOperationDetailsContextMenuEventHandler: ApplicationContextMenuEvent
    {
        /// <summary>
        /// Leaves menuEvent untouched; BubbleEvent is passed by value, so assigning it here could
        /// not reach the caller in any case.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }
    }
}
