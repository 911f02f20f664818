/*
 * Applies a pending matrix update once, on the next item event for the form it targets: when the
 * event's form ID matches the stored one and the update flag is set, the pending state is cleared
 * and the saved choose-from-list values go to SetMatrixData.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The flag and form ID are reset before the call, so a later event for the same
                // form finds nothing pending.
                UpdateNeeded = false;
                // Keep the values in a local first, because the field is set to null next.
                List<ChooseFromListValue> cfltoUpdateLocale = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(cfltoUpdateLocale, FormUID);
            }
        }

        /// <summary>
        /// The choose-from-list and click handlers do nothing.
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
