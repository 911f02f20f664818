/*
 * Fills a form's matrix with choose-from-list values that were queued for that form, on the next
 * item event the form raises. The target form UID, the flag and the value list are shared state
 * that is applied once.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Accounting;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.Hooking;
using CylaLia.ProcessForce.Logger;
using CylaLia.ProcessForce.UI.Views;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() : base()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // Events from other forms leave the queued update in place.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // Clearing the queued state before SetMatrixData runs means events raised while
                // the matrix is filled do not apply the list again.
                UpdateNeeded = false;
                List<ChooseFromListValue> lstCFLValues = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(lstCFLValues, FormUID);
            }
        }

        /// <summary>
        /// These choose-from-list and click overrides are empty.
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
