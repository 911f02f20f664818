/*
 * Forwards five "after" item events to the shared PrintEVHandlerController singleton, passing the
 * form UID and the event by reference so any reassignment of the event by the controller reaches
 * the caller. The handler keeps no state; each override fetches the singleton anew and passes the
 * call straight through.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The link-press event goes to the controller's MatrixLinkPressed, which is named without
        /// the On prefix, unlike the other four targets.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = PrintEVHandlerController.Instance;
            controller.MatrixLinkPressed(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = PrintEVHandlerController.Instance;
            controller.OnMatrixCollapsePressed(FormUID, ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = PrintEVHandlerController.Instance;
            controller.OnValidateAfter(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = PrintEVHandlerController.Instance;
            controller.OnMatrixLoadAfter(FormUID, ref itemEvent);
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = PrintEVHandlerController.Instance;
            controller.OnDataSourceLoadAfter(FormUID, ref itemEvent);
        }

    }
}
