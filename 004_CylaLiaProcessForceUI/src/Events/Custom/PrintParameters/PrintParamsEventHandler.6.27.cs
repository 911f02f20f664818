/*
 * Overrides five after-event item callbacks of ApplicationItemEvent with empty bodies that never
 * call the base, so got-focus, lost-focus, combo-select, click and double-click events dispatched
 * to this handler cause no action here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DataManager;
using CylaLia.ProcessForce.API.Events;
using CylaLia.ProcessForce.Controls;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Any callback not overridden below keeps the ApplicationItemEvent behaviour.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        [extreme]
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreme]
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreme]
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        [extreme]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other four overrides, this returns at once and leaves the ref itemEvent
        /// argument unchanged.
        /// </summary>
        [extreme]
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
