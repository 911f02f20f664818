/*
 * Declares an item-event handler class marked with EnableEvent("-392") that overrides five
 * callbacks for key-down, load and menu-highlight events, each with an empty body, so none of
 * these events triggers any work in this class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override leaves its ref itemEvent argument unchanged, whether it is a Before or an
        /// After callback.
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
