/*
 * Handles form-level item events for a print-parameters form by overriding five "before" callbacks
 * with empty bodies, so none changes the form or the event passed by reference.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.InputArguments.Mouse;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Events;
using CylaLia.ProcessForce.UI.Events.Custom.Capacity.Demands;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any handling ApplicationItemEvent
        /// gives these events is replaced by doing nothing.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
           }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
