/*
 * Handles SAP item events for the Journal Entries form type "-392", with HandleEvent acting as the
 * filter that decides whether an event belongs to this class.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Productions;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// The attribute registers the class for form type "-392", the same value HandleEvent checks.
    /// </summary>
    [EnableEvent("-392")] //Journal Entries
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly equals "-392", using a case-sensitive ordinal
        /// comparison.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("-392"); ;
        }

        private void SetMatrixData(List<ChooseFromListValue> cflValues, string formUID)
        {
            
        }

        /// <summary>
        /// Looks up the item by its UID in `form` and sets its Enabled flag to the given value.
        /// </summary>
        private void EnableDisableUDFFormItem(string itemUID, bool enable)
        {
            form.Items.Item(itemUID).Enabled = enable;
        }


    }
}
