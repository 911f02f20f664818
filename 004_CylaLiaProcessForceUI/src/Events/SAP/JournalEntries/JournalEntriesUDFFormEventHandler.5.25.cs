/*
 * Before form data is added, a controller adds journal entries from the event, and a failure
 * becomes an exception with a translated message; the delete and load hooks do nothing.
 */
using CylaLia.Core;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The controller signals success by its return value and puts the failure text in
            // error, which is read only when it returns false.
            var ret = new AdditionalJournalEntriesUDFController().AddJournalEntries(itemEvent, out string error);

            if (!ret)
            {
                string generalErrorMessage = $"{Translations.Translate(error)}";
                // Throwing passes the failure to whatever raised the event.
                throw new Exception(generalErrorMessage);
            }
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
