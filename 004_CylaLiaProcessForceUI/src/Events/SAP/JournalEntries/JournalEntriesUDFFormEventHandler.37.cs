/*
 * Writes pending choose-from-list values into a form's matrix on the first item event for that
 * form while an update is flagged, then clears the pending state; the other handlers do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Custom;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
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
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // State is cleared before SetMatrixData runs, so events raised while filling the
                // matrix don't repeat the update; the list is held in a local because its field is
                // nulled.
                UpdateNeeded = false;
                List<ChooseFromListValue> lmatrix = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(lmatrix, FormUID);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        { }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        { }
    }
}
