/*
 * Handles item events for the form type named in the EnableEvent attribute. On any event from the
 * form recorded in FormUIDToUpdate while UpdateNeeded is set, it applies the held cfltoUpdate to
 * that form through SetMatrixData. The choose-from-list and click overrides do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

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
                // The pending state is cleared before SetMatrixData runs, so cfltoUpdate is first
                // saved in temp. An event raised during the update then fails the check above and
                // does not apply the same update again.
                UpdateNeeded = false;
                var temp = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(temp, FormUID);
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
