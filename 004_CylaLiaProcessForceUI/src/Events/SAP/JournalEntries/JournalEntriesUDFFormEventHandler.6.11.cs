namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
	using CylaLia.Core.UI.Attributes;
	using CylaLia.Core.UI.Events;
	using PostSharp.Patterns.Diagnostics;

	/// <summary>
	/// Implements UI event handling logic for UserDefinedField form
	/// </summary>
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region ItemEvent

        /// <summary>
        /// UI event called after FormDataUpdate
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Passed event additional parameters</param>
        [Log]
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// UI event called before FormDataUpdate
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Passed event additional parameters</param>
        [Log]
        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// UI event called after FormDeactivate
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Passed event additional parameters</param>
        [Log]
        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// UI event called before FormDeactivate
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Passed event additional parameters</param>
        [Log]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        /// <summary>
        /// UI event called after FormKeyDown
        /// </summary>
        /// <param name="FormUID">Form UID</param>
        /// <param name="itemEvent">Passed event additional parameters</param>
        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
