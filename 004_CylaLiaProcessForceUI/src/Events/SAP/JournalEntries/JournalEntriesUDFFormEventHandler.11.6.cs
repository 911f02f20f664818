/*
 * Routes matrix item events from the journal entries UDF form to a JournalEntriesUDF wrapper. Each
 * handler builds a new wrapper from the form UID and event time, so no wrapper state carries over
 * between events. Link presses act only on column 0: SetJEForm runs in the before phase and RowAdd
 * in the after phase.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.DataForms.SAP;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    internal partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oJournalEntriesForm = new JournalEntriesUDF(FormUID, itemEvent.EventDateTime);
            oJournalEntriesForm.OnMatrixCollapsePressedBefore(itemEvent);
        }

        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only ColUID 0 goes on; a press in any other column returns without touching the
            // event.
            if (itemEvent.ColUID != 0)
                return;
            var oJournalEntriesForm = new JournalEntriesUDF(FormUID, itemEvent.EventDateTime);
            oJournalEntriesForm.RowAdd(itemEvent);
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID != 0)
                return;

            JournalEntriesUDF oJournalEntriesForm = new JournalEntriesUDF(FormUID, itemEvent.EventDateTime);
            oJournalEntriesForm.SetJEForm();
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oJournalEntriesForm = new JournalEntriesUDF(FormUID, itemEvent.EventDateTime);
            oJournalEntriesForm.OnMatrixLoad();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // On any other form, this phase does nothing.
            if (IsJournalEntriesPostingUDFForm)
            {
                // A disabled item returns before the event is changed.
                if (!ItemIsEnabled(itemEvent.ItemUID))
                    return;

                // The event is passed by ref, so the caller sees BeforeAction set to true after
                // this handler returns.
                itemEvent.BeforeAction = true;
                var oJournalEntriesForm = new JournalEntriesUDF(FormUID, itemEvent.EventDateTime);
                oJournalEntriesForm.OpenFromProductionOrder();
            }
        }
    }
}
