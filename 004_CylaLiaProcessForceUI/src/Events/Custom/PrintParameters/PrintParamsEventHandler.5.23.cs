/*
 * Overrides five before-event hooks (print, print data, edit report, choose-from-list and
 * right-click), each only forwarding FormUID and the event to the base implementation, so
 * behaviour matches the base class.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Because itemEvent is passed on by ref, any change the base makes to it reaches the
        /// caller.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
