/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies and no base
 * calls, so resize, key-down, menu-highlight, print and print-data events here only pass through
 * the PostSharp logging aspect.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// AttributePriority orders this logging aspect against other multicast attributes applied to
    /// the same members.
    /// </summary>
    [Log(AttributePriority = 50)]
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnPrintDataAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
