/*
 * Hooks the item-pressed, got-focus and grid-sort events, before and after, for the form type
 * named in the attribute; every override has an empty body, so these events pass through
 * unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using FormEvents = CylaLia.Core.UI.Events.FormEvents;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }


        /// <summary>
        /// Returns 0 when the text is null, empty or not a whole number, because TryParse sets
        /// docId to 0 on failure; "12a" gives 0.
        /// </summary>
        private int ConvertStringToInt(string draftKey)
        {
            int docId = 0;
            int.TryParse(draftKey, out docId);
            return docId;
        }


        public override void OnGotFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
