// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Events/SAP/JournalEntries/JournalEntriesDataEventHandler.cs): releasing a record set once
// its rows are read.
namespace CylaLia.Core.DI.Database
{
    public partial class CTRecordset
    {
        /// <summary>Frees the rows the record set holds (as Dispose).</summary>
        public void CleanMemory()
        {
            Dispose();
        }
    }
}
