/*
 * Runs a deferred matrix update on a journal entry form: the first event of any kind on the
 * recorded form consumes the pending request and passes the saved value to SetMatrixData, while
 * the other overridden handlers do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the recorded form with a pending request goes further; events on other forms
            // pass through untouched.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                UpdateNeeded = false;
                // The pending value is copied locally and the shared state is cleared before
                // SetMatrixData runs, so the update runs once.
                var cfl = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(cfl, FormUID);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
    }
}
