/*
 * Performs a pending matrix update on a form, in a handler registered through EnableEvent with
 * -392. When any item event arrives for the form whose UID is stored in FormUIDToUpdate while
 * UpdateNeeded is set, the pending state is cleared and SetMatrixData runs with the stored
 * cfltoUpdate object.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.Exceptions;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Forms;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region method overloads
        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // FormUID is the receiver of Equals, so a null FormUID would throw here.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The pending state is reset before SetMatrixData runs, so the update happens once
                // even if that call raises further events for the same form.
                UpdateNeeded = false;
                // A local copy is kept because the field is set to null before the call.
                var cfl = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(cfl, FormUID);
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

        #endregion
    }
}
