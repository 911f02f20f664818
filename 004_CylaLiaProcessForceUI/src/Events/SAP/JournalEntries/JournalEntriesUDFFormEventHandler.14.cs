/*
 * Applies a pending matrix update on the first item event for the form whose UID was marked for
 * updating. The flag, target form UID and stored value are cleared before SetMatrixData runs, so
 * each request is applied once.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;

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
                UpdateNeeded = false;
               
                // The value is copied to a local first because the field is set to null before
                // SetMatrixData uses it. Once the flag is cleared, an event raised during that
                // call cannot repeat the update.
                var tmpcfltoUpdate = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                
                SetMatrixData(tmpcfltoUpdate, FormUID);
            }
        }

        /// <summary>
        /// These four overrides have empty bodies, so this class takes no action on
        /// choose-from-list or click events.
        /// </summary>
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
