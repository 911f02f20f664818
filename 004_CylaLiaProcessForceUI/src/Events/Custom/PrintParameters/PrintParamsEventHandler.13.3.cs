/*
 * Routes five after-events of a form (data update, delete, load, picker click and grid sort)
 * through the same three-step chain. When ShouldCallCenericEvent returns true, CenericEvent takes
 * the event and nothing else runs. Otherwise a new PrintParamsMenuEventHandler is created for each
 * event and given the event by ref.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Helpers.UIElements;
using CylaLia.ProcessForce.UI.MenuManagers.PrintParameters;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The early return keeps the print-parameter handler and the list removal from also
            // running for events CenericEvent has taken.
            if (ShouldCallCenericEvent(FormUID, itemEvent)) { CenericEvent(ref itemEvent); return; }

            // A true result means the event is done, so the method returns; false falls through.
            if ((new PrintParamsMenuEventHandler()).PrintParamsFormDataUpdateAfter(ref itemEvent)) return;
            
            // Reached only when the menu handler returns false, so this form's UID is dropped from
            // the list PPFormsHandler keeps.
            PPFormsHandler.RemovePPFormFromPPFormsList(FormUID);
        }

        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ShouldCallCenericEvent(FormUID, itemEvent)) { CenericEvent(ref itemEvent); return; }

            if ((new PrintParamsMenuEventHandler()).PrintParamsFormDataDeleteAfter(ref itemEvent)) return;
            
            PPFormsHandler.RemovePPFormFromPPFormsList(FormUID);
        }

        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ShouldCallCenericEvent(FormUID, itemEvent)) { CenericEvent(ref itemEvent); return; }

            if ((new PrintParamsMenuEventHandler()).PrintParamsFormDataLoadAfter(ref itemEvent)) return;
            
            PPFormsHandler.RemovePPFormFromPPFormsList(FormUID);
        }

        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ShouldCallCenericEvent(FormUID, itemEvent)) { CenericEvent(ref itemEvent); return; }

            if ((new PrintParamsMenuEventHandler()).PrintParamsPickerClickedAfter(ref itemEvent)) return;
            
            PPFormsHandler.RemovePPFormFromPPFormsList(FormUID);
        }

        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (ShouldCallCenericEvent(FormUID, itemEvent)) { CenericEvent(ref itemEvent); return; }

            // Same pattern as the handlers above, here with the grid-sort method of the menu
            // handler.
            if ((new PrintParamsMenuEventHandler()).PrintParamsMenuGridSortAfter(ref itemEvent)) return;
            
            PPFormsHandler.RemovePPFormFromPPFormsList(FormUID);
        }
    }
}
