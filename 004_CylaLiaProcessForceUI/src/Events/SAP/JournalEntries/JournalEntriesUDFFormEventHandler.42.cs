/*
 * Applies a pending matrix update to one form: the first item event on the form JETransferServices
 * names, while its flag is set, hands the stored list to SetMatrixData.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.JournalEntries.Sources;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(JETransferServices.FormUIDToUpdate) && JETransferServices.UpdateNeeded)
            {
                // Shared state is reset before SetMatrixData runs, so events raised during that
                // call don't repeat the update; lst keeps the list because cfltoUpdate is nulled
                // next.
                JETransferServices.UpdateNeeded = false;
                List<ChooseFromListValue> lst = JETransferServices.cfltoUpdate;
                JETransferServices.FormUIDToUpdate = "";
                JETransferServices.cfltoUpdate = null;
                JETransferServices.SetMatrixData(lst, FormUID);
            }
        }

        /// <summary>
        /// These hooks are overridden with empty bodies.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) { }
    }
}
