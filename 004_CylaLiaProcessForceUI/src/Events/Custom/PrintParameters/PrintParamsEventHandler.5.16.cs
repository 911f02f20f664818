/*
 * Overrides five ApplicationItemEvent before-hooks (print, print data, edit report,
 * choose-from-list, right-click) for this handler. Each override is marked ExtremeLog and only
 * calls the base handler, so its behavior stays that of the base class.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        [ExtremeLog]
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed to the base by ref, so any change the base handler makes to it
            // reaches the caller.
            base.OnPrintBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }

        [ExtremeLog]
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
