/*
 * Derives from ApplicationItemEvent, is tagged with EnableEvent("-392"), and overrides five matrix
 * collapse, link and load handlers, each with an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent is passed by ref, but none of these overrides read or change it, and FormUID
        /// is also unused.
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
