/*
 * Performs a deferred matrix refresh for a form. On any item event, if the event's form matches
 * the stored form ID and the update flag is set, it clears that pending state and passes the
 * stored value to SetMatrixData. The choose-from-list and click overrides do nothing.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.DALHelpers;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {

        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // Clearing the flag and fields before SetMatrixData runs means events raised
                // during that call do not repeat the update.
                UpdateNeeded = false;
                // The value is kept in a local because the field is set to null before the call.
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
