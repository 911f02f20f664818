namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    /// <summary>
    /// Events handler for UDF form.
    /// </summary>
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        #region Key Down

        /// <param name="FormUID">Unique ID of the form.</param>
        /// <param name="itemEvent">Current item Event values.</param>
        public override void OnKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <param name="FormUID">Unique ID of the form.</param>
        /// <param name="itemEvent">Current item Event values.</param>
        public override void OnKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region Lost Focus

        /// <param name="FormUID">Unique ID of the form.</param>
        /// <param name="itemEvent">Current item Event values.</param>
        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <param name="FormUID">Unique ID of the form.</param>
        /// <param name="itemEvent">Current item Event values.</param>
        public override void OnLostFocusBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion

        #region Matrix Event
        /// <param name="FormUID">Unique ID of the form.</param>
        /// <param name="itemEvent">Current item Event values.</param>
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }




        #endregion

    }
}
