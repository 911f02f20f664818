/*
 * Applies pending matrix updates for the form type named in EnableEvent. OnEveryEvent does the
 * only work: when a pending update is flagged for the form raising the event, it takes the stored
 * choose-from-list values and writes them into that form's matrix. The pending form id, flag and
 * value list work as a one-shot hand-off.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.MainMenu.Administration;
using NLog;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log]
        public JournalEntriesUDFFormEventHandler()
        {
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After use, the form id is reset to an empty string, not null, so Equals against
                // the real form id is what stops a second match.
                if(FormUIDToUpdate != null && FormUIDToUpdate.Equals(FormUID))
                {
                    if(UpdateNeeded)
                    {
                        // All pending state is cleared before SetMatrixData runs, so an event
                        // raised while the matrix fills finds nothing pending and the values are
                        // applied once.
                        UpdateNeeded = false;
                        List<ChooseFromListValue> values = cfltoUpdate;
                        FormUIDToUpdate = "";
                        cfltoUpdate = null;
                        SetMatrixData(values, FormUID);
                    }
                }
            }
            catch (Exception) { throw; }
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
    }
}
