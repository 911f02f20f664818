/*
 * Hooks a handler onto one form type via the attribute and overrides five before/after item-event
 * callbacks of ApplicationItemEvent, each with an empty body.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Models.Event;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.Core.UI.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The string argument picks which form this handler is enabled for.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The item event is passed by ref to match the base signature, but these bodies neither
        /// read nor change it.
        /// </summary>
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
