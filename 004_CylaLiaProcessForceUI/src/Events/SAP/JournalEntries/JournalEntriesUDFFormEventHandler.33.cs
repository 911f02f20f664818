/*
 * Applies a queued matrix update on the next event for the matching form, passing the stored
 * choose-from-list values to SetMatrixData once; the other handlers do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using global::System.Collections.Generic;
    using global::CylaLia.Core.UI.Events;
    using global::CylaLia.Core.UI.Attributes;
    using global::PostSharp.Patterns.Diagnostics;
    using global::CylaLia.Core.UI.Tools;

    [EnableEvent("-392")]
internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
            : base()
        {
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // The flag and queued values are cleared before SetMatrixData runs, so an event
                // raised during that call finds nothing pending and does not apply the update
                // again.
                UpdateNeeded = false;
                List<ChooseFromListValue> toUpdate;
                // The list is kept in a local because the field is nulled next.
                toUpdate = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(toUpdate, FormUID);
            }
        }

        /// <summary>
        /// These overrides are empty, so these events take no action here.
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
