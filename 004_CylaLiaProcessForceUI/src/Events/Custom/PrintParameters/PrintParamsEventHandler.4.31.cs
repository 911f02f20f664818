/*
 * Handles form events for print parameters by overriding five before-event hooks with empty
 * bodies, so each of them runs no handler logic of its own.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds entry and exit logging to these methods.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler:ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent) {  }
    }
}
