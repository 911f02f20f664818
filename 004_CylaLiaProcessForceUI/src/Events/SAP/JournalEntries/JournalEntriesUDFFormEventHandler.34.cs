/*
 * On every item event for the waiting form, pending choose-from-list values are written into its
 * matrix once, and the pending state is then cleared; the choose-from-list and click handlers do
 * nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() : base()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // Clearing the flag and saved state before SetMatrixData runs means the update is
                // applied only once, even if it raises further events.
                UpdateNeeded = false;
                // Kept in a local because the field is nulled below before being passed on.
                List<ChooseFromListValue> cfltoUpdate = this.cfltoUpdate;
                FormUIDToUpdate = "";
                this.cfltoUpdate = null;
                SetMatrixData(cfltoUpdate, FormUID);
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
