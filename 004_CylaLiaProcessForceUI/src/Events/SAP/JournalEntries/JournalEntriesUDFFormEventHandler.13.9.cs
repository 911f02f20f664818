/*
 * Item-event handler for form type -392 that accepts only events from that form type and can
 * switch a form item between enabled and disabled.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Does an exact, case-sensitive match of FormTypeEx against "-392", the value given to
        /// EnableEvent, so the two must change together.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("-392");
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // Finds the item by its UID on the inherited form and sets its Enabled flag.
            this.form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
