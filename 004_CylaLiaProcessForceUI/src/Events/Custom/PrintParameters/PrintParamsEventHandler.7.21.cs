/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so focus,
 * combo-select, click and double-click events reach this handler but cause no action.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{

    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No override calls the base method, so any base behaviour for these events is skipped.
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
    }
}
