/*
 * Overrides five before-event handlers of ApplicationItemEvent: print, print data, report editing,
 * choose-from-list and right-click. Each passes the form id and the event straight to the base
 * implementation, so behaviour matches the base class while each override carries the
 * SafeLogMethod attribute.
 */
#pragma warning disable CS1591

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    using CylaLia.Core.DataBinding;
    using CylaLia.Core.Menu;
    using CylaLia.Core.UI.Events;
    using PostSharp.Patterns.Diagnostics;
#pragma warning disable CS1591
    internal class PrintParamsEventHandler : ApplicationItemEvent

    {
        [SafeLogMethod]
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Because itemEvent is passed by ref, anything the base handler assigns to it is seen
            // by this method's caller.
            base.OnPrintBefore(FormUID, ref itemEvent);
        }
        [SafeLogMethod]
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
        }
        [SafeLogMethod]
        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
        }
        [SafeLogMethod]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
        }
        [SafeLogMethod]
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
        }
    }
}
