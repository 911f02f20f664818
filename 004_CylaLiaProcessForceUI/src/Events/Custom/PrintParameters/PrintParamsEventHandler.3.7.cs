/*
 * Overrides five "before" item-event hooks of ApplicationItemEvent with empty bodies, so for these
 * events this handler does nothing in place of any base-class behavior.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventsHandler;
using CylaLia.ProcessForce.UI.Forms.PP.Transactions;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The body is empty, so itemEvent comes back unchanged even though it is passed by ref.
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
