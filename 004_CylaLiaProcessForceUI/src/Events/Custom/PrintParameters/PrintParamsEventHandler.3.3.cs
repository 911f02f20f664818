/*
 * Gives the print-parameters forms a handler whose overridden "before" item-event hooks all have
 * empty bodies, so none of those events triggers any action here.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each empty override leaves the by-ref itemEvent untouched, so callers see it exactly as
        /// they passed it.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
