/*
 * Overrides five after-event hooks of the application item event base class, and each override
 * only calls the base implementation with the same form UID and event, so this class behaves like
 * its base for these events.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormResizeAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
        }

        public override void OnFormKeyDownAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);
        }

        public override void OnFormMenuHighLightAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Passing itemEvent by ref lets the base implementation replace the event object that the
        /// caller sees.
        /// </summary>
        public override void OnPrintAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);
        }

        public override void OnPrintDataAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
    }
}
