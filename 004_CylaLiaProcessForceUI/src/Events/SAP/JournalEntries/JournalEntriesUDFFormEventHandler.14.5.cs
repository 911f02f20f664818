/*
 * Handles item events for forms of type "-392": it accepts only events whose extended form type
 * matches that value and offers a helper that switches a form item's enabled state by its UID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The comparison is ordinal and case-sensitive, so any other form type returns false
            // and the event is left to other handlers.
            return itemEvent.FormTypeEx.Equals("-392");
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
