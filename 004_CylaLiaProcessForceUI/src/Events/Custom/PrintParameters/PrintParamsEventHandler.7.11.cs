/*
 * Overrides five after-event item callbacks with empty bodies, so none of them runs the base class
 * implementation or takes any action.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    // ReSharper disable once InconsistentNaming
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region PItemEvent

        /// <summary>
        /// Receives the form UID and the event by ref, but neither is read or changed.
        /// </summary>
        public override void OnGotFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnLostFocusAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Double clicks, like the other four events, return at once.
        /// </summary>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        #endregion PItemEvent
    }
}
