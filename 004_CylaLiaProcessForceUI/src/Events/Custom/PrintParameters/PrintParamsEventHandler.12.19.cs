/*
 * Overrides five after-event callbacks of ApplicationItemEvent with empty bodies, so after a data
 * update, delete or load, a picker click or a grid sort, this handler does nothing, and none calls
 * the base implementation.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.SystemForms;
using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by ref, so an override could replace the caller's event object; these
        /// bodies leave it as passed.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
