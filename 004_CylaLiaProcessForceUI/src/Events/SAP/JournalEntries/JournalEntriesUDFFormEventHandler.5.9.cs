/*
 * Wraps each data add, delete and load on the form type named in EnableEvent with paired UDFBO
 * calls: every before handler calls RemoveUDO and the matching after handler calls AddUDO, both
 * keyed by FormUID. The pairing relies on each before event being followed by its after event for
 * the same form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only removal happens here; the after-add step registers the UDO
        /// again.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            UDFBO.RemoveUDO(FormUID);
        }

        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UDFBO.AddUDO(FormUID);
        }

        /// <summary>
        /// Mirrors the add pair, restoring what OnFormDataDeleteBefore removed.
        /// </summary>
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UDFBO.AddUDO(FormUID);
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
            UDFBO.RemoveUDO(FormUID);
        }

        /// <summary>
        /// Restores what OnFormDataLoadBefore removed.
        /// </summary>
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            UDFBO.AddUDO(FormUID);
        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            UDFBO.RemoveUDO(FormUID);
        }
    }
}
