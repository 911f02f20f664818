/*
 * Applies a deferred choose-from-list update to a matrix during event handling, with the event
 * hook bound to "-392" by the attribute. A pending update is marked by UpdateNeeded,
 * FormUIDToUpdate and cfltoUpdate, and is applied once when an event arrives for that form.
 */
using global::CylaLia.Core.UI.Attributes;
using global::CylaLia.Core.UI.Events;
using global::CylaLia.Core.UI.Tools;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System;
using global::System.Text;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler
            : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The pending state is cleared before SetMatrixData runs, so an event raised while
                // the matrix is filled does not apply the same list again.
                UpdateNeeded = false;
                // The list is kept in a local because the field is nulled before use.
                List<ChooseFromListValue> cfllist = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(cfllist, FormUID);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
