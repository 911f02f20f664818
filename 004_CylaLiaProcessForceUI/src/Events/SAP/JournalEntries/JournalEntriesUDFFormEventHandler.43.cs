/*
 * Applies a pending choose-from-list update on the first event that arrives from the form it
 * targets, then clears the pending state so the update runs only once; the choose-from-list and
 * click overrides do nothing.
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
        public JournalEntriesUDFFormEventHandler() : base()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The flag is cleared before the matrix is filled, so any event raised during
                // SetMatrixData finds nothing pending.
                UpdateNeeded = false;
                // Kept in a local because the field is reset before SetMatrixData reads the
                // values.
                List<ChooseFromListValue> tmp = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(tmp, FormUID);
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
