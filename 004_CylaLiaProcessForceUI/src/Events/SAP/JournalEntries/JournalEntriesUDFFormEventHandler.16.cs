/*
 * Applies a pending list of choose-from-list values to one form on the first item event that
 * arrives for that form after an update has been flagged. The flag, target form and values are
 * shared fields set elsewhere; they are cleared before SetMatrixData runs, so each pending update
 * is applied at most once. The other overrides do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events for other forms, or with no pending update, pass through untouched.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Clearing state before SetMatrixData means events raised during that call
                    // cannot apply the same values again, and a throw from it will not cause a
                    // retry.
                    UpdateNeeded = false;
                    // The values are kept in a local because the field is nulled next.
                    List<ChooseFromListValue> cflt = cfltoUpdate;
                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(cflt, FormUID);
                }
            }
            catch { throw; }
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
