/*
 * Declares an internal item-event handler that overrides five after-event callbacks (edit report,
 * choose from list, right click, menu click and form data add). Every override has an empty body,
 * so this class takes no action of its own on those events.
 */
using CylaLia.Core;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.ProcessConfigurationSetup;
using PostSharp.Patterns.Diagnostics;
using static CylaLia.ProcessForce.DiagnosticsLogger.Aspects;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [Log]
    internal class PrintParamsEventHandler: ApplicationItemEvent
    {
        /// <summary>
        /// Each override receives the form UID and the event by reference, but none reads or
        /// changes either.
        /// </summary>
        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMenuClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
