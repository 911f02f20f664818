/*
 * Overrides the before and after menu-click callbacks for this form's context menu with empty
 * bodies, so neither callback does anything beyond the debug-level PostSharp logging of the call.
 */
using System;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlanningCostingOperationDetails
{
    public class PlanningCostingOperationDetailsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the menu item's own handling; the empty try block changes nothing, and the
        /// ref event is returned untouched.
        /// </summary>
        [Log(Level = LogLevel.Debug)]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Runs after the menu item is handled and, like the before callback, leaves the event
        /// unchanged.
        /// </summary>
        [Log(Level = LogLevel.Debug)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
