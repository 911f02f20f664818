/*
 * On every item event, checks whether a matrix update is pending for the form that raised it, and
 * if so clears the pending state and passes the stored list to SetMatrixData. The update is
 * deferred: other code sets UpdateNeeded, FormUIDToUpdate and cfltoUpdate, and the next event from
 * that form carries it out once.
 */
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using System;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Events;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using collection = System.Collections.Generic;

    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() { }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Runs only for the recorded form while the flag is set.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Cleared before the call so that any event raised during SetMatrixData finds
                    // nothing pending and the update runs once.
                    UpdateNeeded = false;
                    // The local copy keeps the list after the field is nulled.
                    var matrixList = cfltoUpdate;
                    FormUIDToUpdate =  "";
                    cfltoUpdate = null;
                    SetMatrixData(matrixList, FormUID);
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace.
                throw;
            }

            

        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }


        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
