/*
 * Attaches a handler through its EnableEvent attribute and overrides five matrix item events of
 * ApplicationItemEvent, before and after, with empty bodies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each override below returns at once without reading FormUID or writing itemEvent, so the
        /// event reaches its caller unchanged.
        /// </summary>
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
