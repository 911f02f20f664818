/*
 * Handles application data events only for the journal entry UDO form, by comparing each event's
 * form type text with that form's numeric code.
 */
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [ExtremelyVerbose]
    internal class JournalEntriesUDFFormDataEventHandler : ApplicationDataEvent
    {
        public JournalEntriesUDFFormDataEventHandler()
        {
        }

        [ExtremelyVerbose]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // FormTypeEx is text, so the enum's integer is converted to its decimal string before
            // comparing; other form types return false.
            return businessObjectInfo.FormTypeEx.Equals(((int)SystemForms.JournalEntrytUDO).ToString());
        }
    }
}
