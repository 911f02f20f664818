/*
 * Derives from ApplicationItemEvent under EnableEvent and overrides five matrix callbacks with
 * empty bodies, so collapse, link and load events reaching this handler run no code here.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using global::CylaLia.Core.UI.Attributes;
    using global::CylaLia.Core.UI.Events;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override assigns to the ref itemEvent, so it returns to the caller unchanged.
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
