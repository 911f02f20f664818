/*
 * Overrides five "before" item-event hooks of ApplicationItemEvent for the print-parameters form
 * with empty bodies, so none of these events gets any handling here.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call is made, so any base-class behaviour for this event is skipped; the same
        /// holds for the four overrides below.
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
