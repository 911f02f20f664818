/*
 * Forwards five after-phase form events to the static methods of OperatorStationManager with the
 * same form UID and event. It keeps no state and adds no logic of its own.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Overrides only after-event hooks of ApplicationItemEvent. Any hook not overridden here keeps
    /// the base class behavior.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {  

        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent is passed without ref, so the manager cannot reassign the caller's
            // variable.
            OperatorStationManager.DataUpdatedAfter(FormUID, itemEvent);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            OperatorStationManager.FormDataDeletAfter(FormUID,itemEvent);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            OperatorStationManager.FormDataLoadAfter(FormUID, itemEvent);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            OperatorStationManager.OnPickerClickAfter(FormUID, itemEvent);
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            OperatorStationManager.GridSortAfter(FormUID, itemEvent);
        }
        
    }
}
