/*
 * Overrides five before-event callbacks of ApplicationItemEvent (deactivate, close, resize,
 * key-down and menu highlight) with empty bodies, so none of them calls the base implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The ref PItemEvent is passed back unchanged, and this holds for all five overrides.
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
