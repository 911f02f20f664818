/*
 * Waits for a pending update on one form. When that form raises any item event, it passes the
 * stored choose-from-list values to SetMatrixData once. The choose-from-list and click overrides
 * do nothing.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.AppicationEvents;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.UI.Native;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            // Both checks must pass, so an update pending for another form keeps its values until
            // that form raises an event.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The pending state is cleared before SetMatrixData runs, so events raised during
                // that call cannot apply the same values again.
                UpdateNeeded = false;
                List<ChooseFromListValue> values = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(values, FormUID);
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
