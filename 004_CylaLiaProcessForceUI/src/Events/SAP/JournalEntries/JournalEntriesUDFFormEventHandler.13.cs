/*
 * Claims item events for forms whose extended type is "-392", both through the EnableEvent
 * attribute and through the matching check in HandleEvent. The validate hooks do nothing, and a
 * helper switches whether a named item on the current form can be edited.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using ItemEvent = CylaLia.Core.UI.Events.PItemEvent;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref ItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref ItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref ItemEvent itemEvent)
        {
            // The string comparison is ordinal and case-sensitive, so only the exact text "-392"
            // returns true.
            var internalValue = itemEvent.FormTypeEx.Equals("-392");

            return internalValue;
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            this.form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
