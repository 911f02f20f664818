/*
 * Applies a deferred matrix update on the form registered through the EnableEvent attribute.
 * Pending choose-from-list values, a target form UID and a flag are stored elsewhere. The next
 * item event from that form hands the values to SetMatrixData. The choose-from-list and click
 * overrides do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Extensions;
using CylaLia.ProcessForce.API.Items.Batches.Documents;
using CylaLia.ProcessForce.API.Items.Materials.Issue;
using CylaLia.ProcessForce.API.Items.Materials.Receipt;
using CylaLia.ProcessForce.API.Items.Proceeds.Documents;
using CylaLia.ProcessForce.UI.DB;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    [LogAspect]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public JournalEntriesUDFFormEventHandler()
        {

        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Events from other forms, or arriving while no update is pending, pass through
                // untouched.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // The pending state is cleared before SetMatrixData runs. Events raised during
                    // that call therefore skip this branch, and an exception from it drops the
                    // update rather than retrying it.
                    UpdateNeeded = false;
                    // The list is copied to a local so it survives the field being reset to null.
                    List<ChooseFromListValue> temp = cfltoUpdate;
                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(temp, FormUID);
                }
            }
            catch (Exception)
            {
                throw;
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
