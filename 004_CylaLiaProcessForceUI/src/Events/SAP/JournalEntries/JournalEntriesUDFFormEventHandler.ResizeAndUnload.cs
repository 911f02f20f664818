namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;

    /// <summary>
    ///     The -392 form event handler.
    /// </summary>
    internal partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Public Methods and Operators

        /// <summary>
        ///     The on form resize after.
        /// </summary>
        /// <param name="FormUID">
        ///     The form uid.
        /// </param>
        /// <param name="itemEvent">
        ///     The item event.
        /// </param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        ///     The on form resize before.
        /// </summary>
        /// <param name="FormUID">
        ///     The form uid.
        /// </param>
        /// <param name="itemEvent">
        ///     The item event.
        /// </param>
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        ///     The on form un load after.
        /// </summary>
        /// <param name="FormUID">
        ///     The form uid.
        /// </param>
        /// <param name="itemEvent">
        ///     The item event.
        /// </param>
        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        ///     The on form un load before.
        /// </summary>
        /// <param name="FormUID">
        ///     The form uid.
        /// </param>
        /// <param name="itemEvent">
        ///     The item event.
        /// </param>
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        ///     The on got focus after.
        /// </summary>
        /// <param name="FormUID">
        ///     The form uid.
        /// </param>
        /// <param name="itemEvent">
        ///     The item event.
        /// </param>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion
    }
}
