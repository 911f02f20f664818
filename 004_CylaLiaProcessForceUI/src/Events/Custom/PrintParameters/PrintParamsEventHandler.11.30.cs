/*
 * Routes five after-phase form events (data update, delete and load, picker click and grid sort)
 * straight to the ApplicationItemEvent base handlers, so behaviour matches the base class while
 * each override carries the ExtremeMethod attribute.
 */
using System;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        [ExtremeMethod]
        public override void OnFormDataUpdateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent stays by ref, so changes the base handler makes reach the caller.
            base.OnFormDataUpdateAfter(FormUID, ref itemEvent);
        }

        [ExtremeMethod]
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataDeleteAfter(FormUID, ref itemEvent);
        }

        [ExtremeMethod]
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormDataLoadAfter(FormUID, ref itemEvent);
        }

        [ExtremeMethod]
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPickerClickedAfter(FormUID, ref itemEvent);
        }

        [ExtremeMethod]
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Grid sort follows the same pass-through pattern as the other overrides.
            base.OnGridSortAfter(FormUID, ref itemEvent);
        }
    }
}
