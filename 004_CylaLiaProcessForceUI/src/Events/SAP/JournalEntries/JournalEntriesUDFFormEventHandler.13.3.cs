/*
 * Handles SAP Business One item events for forms whose extended type is "-392", accepting an event
 * only when its form type matches exactly.
 */
#pragma warning disable CS1591
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using System;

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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
            // The comparison is ordinal, so it is exact and case-sensitive, and any other form
            // type returns false.
            result = itemEvent.FormTypeEx.Equals("-392");
            return result;
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
        }

        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            // Sets whether the user can edit the item identified by itemUID.
            form.Items.Item(itemUID).Enabled = enable;
        }
    }
}
