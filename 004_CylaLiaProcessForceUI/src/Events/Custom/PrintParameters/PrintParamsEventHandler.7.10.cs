/*
 * Overrides five after-event item callbacks of ApplicationItemEvent so that each returns at once,
 * doing nothing and not calling the base implementation.
 */
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler: ApplicationItemEvent
    {

        /// <summary>
        /// The itemEvent is passed by ref but left untouched here, so callers see the same event
        /// after this returns.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            return;
        }

    }
}
