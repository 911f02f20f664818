/*
 * Reacts to form data events for the form type registered through EnableEvent; only the after-load
 * event does work, building a container for the loaded form's UID and calling Load on it.
 */
#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("-392")]

    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Event handlers

        /// <summary>
        /// The add-before and both delete overrides have empty bodies.
        /// </summary>
        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A new container is built on each load, keyed by the form UID.
            JournalEntriesUDFFormContainer item = new JournalEntriesUDFFormContainer(FormUID);
            item.Load();
        }
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
