using System;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only events whose extended form type is exactly "-392", matching the form
            // type given to EnableEvent; the comparison is case-sensitive and ordinal.
            return itemEvent.FormTypeEx.Equals("-392");
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // Throws if the panel has no item with this UID; setting Enabled to false makes the
            // field read-only.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
