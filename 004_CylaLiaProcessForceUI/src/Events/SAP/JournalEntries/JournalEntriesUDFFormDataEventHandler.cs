/*
 * Answers whether an application data event belongs to forms whose extended type is "-392"; every
 * other form yields false.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    internal class JournalEntriesUDFFormDataEventHandler : ApplicationDataEvent
    {
        public JournalEntriesUDFFormDataEventHandler() { }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and exact, with no trimming.
            return businessObjectInfo.FormTypeEx.Equals("-392");
        }
    }
}
