/*
 * Overrides five "before" form events with empty bodies, so each passes through without touching
 * the form or the ref itemEvent.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.Filters;
using CylaLia.ProcessForce.UI.Forms;
using NLog;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds entry and exit logging to each method, so even these empty
    /// overrides leave a trace.
    /// </summary>
    [Log]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls base, so anything the base class does for these events is skipped.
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
