using System.Collections.Generic;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler
    {
        // The pending choose-from-list values that OnEveryEvent (piece .QueuedCflUpdate) writes into the form once:
        // every copy of the handler reads them and none declares them; the journal entry screen's own
        // handler (JournalEntriesEventHandler.2) declares the same three.
        private bool UpdateNeeded;
        private string FormUIDToUpdate = "";
        private List<ChooseFromListValue> cfltoUpdate;
    }
}
