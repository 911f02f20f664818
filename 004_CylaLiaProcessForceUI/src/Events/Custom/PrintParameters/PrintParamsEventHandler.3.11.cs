/*
 * Forwards "before" lifecycle events of one form to PrintParamsController by form UID. Matrix,
 * data source and form loads all call CreateAndRun, activation calls LoadControllerOrRun, and
 * unload calls RemoveController.
 */
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Custom.PrintParamsController.CreateAndRun(FormUID, ref itemEvent);
        }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Custom.PrintParamsController.CreateAndRun(FormUID, ref itemEvent);
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            UI.Custom.PrintParamsController.CreateAndRun(FormUID, ref itemEvent);
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Unload passes only the form UID, not the event, so nothing in the event shapes the
            // removal.
            UI.Custom.PrintParamsController.RemoveController(FormUID);
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Unlike the load handlers, activation goes through LoadControllerOrRun with an extra
            // true argument.
            UI.Custom.PrintParamsController.LoadControllerOrRun(FormUID, ref itemEvent,true);  
        }
    }
}
