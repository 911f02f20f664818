/*
 * Routes before-events of a SAP Business One form to a PrintParametersController, which each
 * handler builds afresh from the form UID, so no controller state carries over between events.
 * Matrix, data source, form load and form activate events pass the item event on to it, while form
 * unload skips the controller and hands only the form UID to DI.
 */
using CylaLia.Core.Attributes;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MessageData;
using CylaLia.Core.UI.Objects.Attributes;
using CylaLia.ProcessForce.UI.Features.PrintParametersForms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Matrix loads with a null or empty matrix ID end here without building a controller.
            if (!string.IsNullOrEmpty(itemEvent.AdditionalParameters.MatrixID))
            {
                var controller = new PrintParametersController(FormUID);
                // The item UID is passed separately along with the whole event.
                controller.MatrixLoadBefore(itemEvent.UID, itemEvent);
            }
        }
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = new PrintParametersController(FormUID);
            controller.DataSourceLoadBefore(itemEvent);
        }
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = new PrintParametersController(FormUID);
            controller.FormLoadBefore(itemEvent);
        }
        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            DI.DeleteTempTable(FormUID);
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var controller = new PrintParametersController(FormUID);
            controller.FormActionsAfter(itemEvent);
        }
    }
}
