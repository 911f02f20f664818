/*
 * Overrides five after-event handlers inherited from ApplicationItemEvent, and each one only
 * passes FormUID and the event on to the base implementation, so it behaves as the base class
 * does.
 */
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    internal class PrintParamsEventHandler : ApplicationItemEvent {


        /// <summary>
        /// Each override calls base first, so code added after that call sees itemEvent as the base
        /// left it, because the event is passed by ref.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormResizeAfter(FormUID, ref itemEvent);
            }
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormKeyDownAfter(FormUID, ref itemEvent);

        }
        public override void OnFormMenuHighLightAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormMenuHighLightAfter(FormUID, ref itemEvent);

        }
        public override void OnPrintAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintAfter(FormUID, ref itemEvent);

        }
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataAfter(FormUID, ref itemEvent);
        }
    }
}
