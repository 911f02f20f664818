/*
 * Runs a deferred update for forms registered under event id "-392": when an event arrives for the
 * form whose UID is pending and the update flag is set, it clears the pending request and passes
 * the stored value to SetMatrixData, so each request runs once. The choose-from-list and click
 * overrides do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() : base()
        { }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate))
                if (UpdateNeeded)
                {
                    // Cleared before SetMatrixData runs, so any event raised during that call
                    // skips this block.
                    UpdateNeeded = false;
                    // Copied to a local first because the field is reset to null before use.
                    var cfl = cfltoUpdate;

                    FormUIDToUpdate="";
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
