/*
 * Applies a pending choose-from-list update to a form: when any item event arrives for the form
 * whose UID is stored in FormUIDToUpdate while UpdateNeeded is set, the stored ChooseFromListValue
 * list is passed to SetMatrixData for that form. The pending state is cleared before SetMatrixData
 * runs.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {

        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Equals is called on FormUID, so a null FormUID would throw here instead of
                // skipping the update.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // Clearing the flag first means an event raised while SetMatrixData works on
                    // the form does not apply the same values again.
                    UpdateNeeded = false;
                    // A local reference keeps the list available after the shared field is set to
                    // null below.
                    System.Collections.Generic.List<CylaLia.Core.UI.Tools.ChooseFromListValue> cfls = cfltoUpdate;

                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(cfls, FormUID);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its original stack trace.
                throw;
            }
        }

        public override void OnChooseFromListAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                
            }
            catch (Exception)
            {
                throw;
            }

        }

        public override void OnChooseFromListBefore(String FormUID, ref PItemEvent itemEvent)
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
