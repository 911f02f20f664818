/*
 * Handles item events for the print parameters form by overriding five "before" callbacks of
 * ApplicationItemEvent, each with an empty body that neither calls the base method nor reads or
 * changes the event passed in.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region ApplicationEvents
        /// <summary>
        /// The item event is passed by ref, so code added to any of these overrides could replace
        /// the caller's event object, not only change its fields.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

        }

        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        #endregion

        #region FormEvents
        public override void OnFormKeyDownBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
