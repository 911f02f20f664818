/*
 * Marked with EnableEvent("-392"), this handler derives from ApplicationItemEvent and overrides
 * five form callbacks with empty bodies, so none of them does any work or calls the base class
 * version.
 */
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Like the four overrides below, this one leaves the by-reference itemEvent unchanged.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
