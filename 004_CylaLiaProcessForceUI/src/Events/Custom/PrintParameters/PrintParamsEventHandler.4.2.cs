/*
 * Handles form events for a print-parameters form; its five before-event overrides forward the
 * form ID and event unchanged to the base handler.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{

    class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// itemEvent goes by ref, so any change the base handler makes to it reaches the caller.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        public override void OnFormCloseBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormCloseBefore(FormUID, ref itemEvent);
        }
        public override void OnFormResizeBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormResizeBefore(FormUID, ref itemEvent);
        }
        public override void OnFormKeyDownBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormKeyDownBefore(FormUID, ref itemEvent);
        }
        /// <summary>
        /// Removing any of these pass-through overrides leaves behaviour unchanged, since the
        /// inherited method would run anyway.
        /// </summary>
        public override void OnFormMenuHighLightBefore(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightBefore(FormUID, ref itemEvent);
        }
    }
}
