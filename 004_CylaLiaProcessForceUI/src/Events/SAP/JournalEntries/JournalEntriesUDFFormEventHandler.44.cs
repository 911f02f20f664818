/*
 * Handles item events for forms registered under "-392" and applies a pending matrix update when
 * the matching form raises any event. FormUIDToUpdate, cfltoUpdate and UpdateNeeded together act
 * as a one-shot request that OnEveryEvent consumes before calling SetMatrixData.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventParametersClasses;
using CylaLia.ProcessForce.Granted;
using SAPbobsCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Extensions;
using CoreAPI.Extensions;
using CylaLia.Core.UI.Tools;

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
            // Both the stored form ID and the flag must match, so events from other forms are
            // ignored.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // Pending state is cleared before SetMatrixData runs, so events raised while the
                // matrix fills don't re-enter this branch. The list is copied to a local first
                // because cfltoUpdate is then nulled.
                UpdateNeeded = false;
                var list = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(list, FormUID);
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
