/*
 * Routes item events raised on a print-parameters form to the PrintParamsController registered for
 * that form's UID. Every handler looks the controller up by FormUID and does nothing when no
 * controller is found. The link, collapse and validate events are passed straight to the matching
 * controller method. After a matrix load or data-source load, an empty user data source first gets
 * one null entry, and then the view's matrix loads its friendly names.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Controllers.Base;
using CylaLia.ProcessForce.UI.Controllers.PrintParamaters;
using CylaLia.ProcessForce.UI.Controllers.Projects;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Runs the "After" phase of the item events below, once the form has already processed them.
    /// </summary>
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Passes the event by ref, so changes the controller makes are seen by the caller.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = ControllerBase.ControllerCollection.GetController<PrintParamsController>(FormUID);
            if (controller != null) controller.HandleMatrixLinkPress(ref itemEvent);
        }
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = ControllerBase.ControllerCollection.GetController<PrintParamsController>(FormUID);
            if (controller != null) controller.HandleMatrixCollapsePressed(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = ControllerBase.ControllerCollection.GetController<PrintParamsController>(FormUID);
            if (controller != null) controller.HandleValidateAfter(ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = ControllerBase.ControllerCollection.GetController<PrintParamsController>(FormUID);
            // A null entry is added only when the source is empty, so after this step it holds at
            // least one item.
            if (controller != null && controller.UserDataSource.IsEmpty())
            {
                controller.UserDataSource.Add(null);
}

                                // Runs whenever a controller exists, whether or not the null entry
                                // was added.
                                if (controller != null) (controller.View as CylaLia.ProcessForce.UI.Window.Windows.IPrintParameters).Matrix.LoadFrientlyName();
        }
                /// <summary>
                /// Does the same steps as OnMatrixLoadAfter, but on a data-source load.
                /// </summary>
                public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = ControllerBase.ControllerCollection.GetController<PrintParamsController>(FormUID);
            if (controller != null && controller.UserDataSource.IsEmpty())
            {
                controller.UserDataSource.Add(null);
            }
            if (controller != null) (controller.View as CylaLia.ProcessForce.UI.Window.Windows.IPrintParameters).Matrix.LoadFrientlyName();
        }
            }
    }
