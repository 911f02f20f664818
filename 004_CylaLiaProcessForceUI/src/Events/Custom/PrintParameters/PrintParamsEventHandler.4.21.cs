/*
 * Overrides five before-event hooks inherited from ApplicationItemEvent with empty bodies, so for
 * these form events no base-class logic runs here and the event passed by reference is left
 * unchanged.
 */
using System;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(String FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
