namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    internal partial class MORScheduleResultsEventHandler
    {
        /// <summary>
        /// Set while the time validation (.OnValidateBefore) writes a converted time back, so the validate event
        /// that write raises is not validated again.
        /// </summary>
        private bool MyChange;
    }
}
