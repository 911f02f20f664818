/*
 * Handles the got-focus, lost-focus, combo-select, click and double-click after-events for print
 * parameter items, but every override body is empty, so each of these events is received and
 * ignored.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        #region ItemEvents

        /// <summary>
        /// None of these overrides calls the base method, so any base-class handling of these
        /// events is skipped.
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

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
