/*
 * Overrides five before-event hooks of ApplicationItemEvent (click, double-click, matrix link,
 * matrix collapse and validate), and each passes its form ID and event on to the base
 * implementation unchanged.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SapBusinessOneSDKExtensions.ExtensionMethods;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    [ExtremelyDetailedLog]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed by ref, so any change the base handler makes to the event
            // reaches this method's caller.
            base.OnClickBefore(FormUID, ref itemEvent);
        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnDoubleClickBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLinkPressedBefore(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixCollapsePressedBefore(FormUID, ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }
    }
}
