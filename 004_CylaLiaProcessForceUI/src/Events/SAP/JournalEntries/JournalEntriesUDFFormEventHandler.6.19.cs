namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    /// Class handling form events for the -392 form
    /// It manages events such as data updates, deactivation, and key actions
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Called after form data is updated
        /// </summary>
        /// <param name="FormUID">UID of the form being updated</param>
        /// <param name="itemEvent">Item event object</param>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called before form data is updated
        /// </summary>
        /// <param name="FormUID">UID of the form being updated</param>
        /// <param name="itemEvent">Item event object</param>
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called after form is deactivated
        /// </summary>
        /// <param name="FormUID">UID of the form being deactivated</param>
        /// <param name="itemEvent">Item event object</param>
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called before form is deactivated
        /// </summary>
        /// <param name="FormUID">UID of the form being deactivated</param>
        /// <param name="itemEvent">Item event object</param>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Called after key is pressed in the form
        /// </summary>
        /// <param name="FormUID">UID of the form where key was pressed</param>
        /// <param name="itemEvent">Item event object</param>
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
