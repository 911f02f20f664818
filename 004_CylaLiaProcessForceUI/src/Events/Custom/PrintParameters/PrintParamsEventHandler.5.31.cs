/*
 * Overrides several before-event hooks of the application item-event base with empty bodies, so
 * none of them changes the ref event and no base implementation runs.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect applies to every type matching this namespace wildcard, so these
    /// hooks are logged even though they do nothing.
    /// </summary>
    [Log(AttributeTargetTypes = "CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.*")]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Like the other hooks here, this overrides without calling base.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
