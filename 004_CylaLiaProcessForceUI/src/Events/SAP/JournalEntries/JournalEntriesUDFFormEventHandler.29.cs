/*
 * Runs a queued matrix update the next time any item event arrives from the form it was queued
 * for, handing it the saved choose-from-list value. The choose-from-list and click handlers do
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // Both the form match and the UpdateNeeded flag must hold, so events from other forms
            // leave the queued update waiting.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The flag and the queued values are cleared before SetMatrixData runs, with the
                // list kept in a local first. Events raised while it runs then see no pending
                // update unless one is queued anew.
                UpdateNeeded = false;
                var cfl = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(cfl, FormUID);
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
