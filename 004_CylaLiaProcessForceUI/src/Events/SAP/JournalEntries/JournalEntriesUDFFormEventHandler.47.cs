/*
 * Applies a deferred matrix update for the form type registered as "-392": on any item event from
 * the form whose UID matches the pending one, while an update is flagged, it hands the stored list
 * to SetMatrixData.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The flag and pending fields are cleared before SetMatrixData runs, so events
                // raised during that call don't repeat the update.
                UpdateNeeded = false;
                // The list is kept in a local so it survives the field being nulled.
                var list = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(list, FormUID);
            }
        }

        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [Log]
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        [Log]
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        [Log]
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

    }
}
