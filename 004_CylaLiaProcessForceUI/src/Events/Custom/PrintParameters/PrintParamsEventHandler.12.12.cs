/*
 * Handles form item events for the print parameters form by overriding five after-event handlers
 * of ApplicationItemEvent with empty bodies, so data update, delete, load, picker click and grid
 * sort do nothing here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Logistics;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Constants;
using CylaLia.ProcessForce.UI.Documents.ProductionOrder;
using PostSharp.Patterns.Diagnostics;
using Production = CylaLia.ProcessForce.UI.Documents.ProductionOrder;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of the overrides calls base, so any base behavior for these events is not run for this
    /// handler.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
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

        /// <summary>
        /// Sorting a grid runs no code here.
        /// </summary>
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
