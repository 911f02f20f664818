/*
 * Applies a deferred matrix update to the form registered under the "-392" event id: any item
 * event on that form checks pending state held in FormUIDToUpdate, UpdateNeeded and cfltoUpdate,
 * and pushes the stored rows through SetMatrixData once. The choose-from-list and click handlers
 * do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;

    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler()
        {
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

            #region Update Matrix

            // Other forms, or a cleared flag, leave the pending rows untouched for a later event.
            if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
            {
                // Pending state is cleared before SetMatrixData runs, so an event raised during
                // that call cannot apply the same rows again.
                UpdateNeeded = false;
                var matrixRows = cfltoUpdate;
                FormUIDToUpdate = "";
                cfltoUpdate = null;
                SetMatrixData(matrixRows, FormUID);
            }

            #endregion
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
