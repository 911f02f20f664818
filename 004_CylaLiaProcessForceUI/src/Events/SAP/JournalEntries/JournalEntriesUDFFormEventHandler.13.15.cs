/*
 * Handles item events for form type "-392", passing validate events straight to the base class and
 * allowing a form item to be enabled or disabled by its UID.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Accepts an event only when FormTypeEx equals "-392" exactly, using ordinal,
        /// case-sensitive comparison.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("-392");
        }

        private void SetMatrixData(List<Core.UI.Tools.ChooseFromListValue> cflValues, string formUID)
        {

        }

        /// <summary>
        /// Looks up the item by UID on form and sets its Enabled flag.
        /// </summary>
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }


    }
}
