/*
 * Handles item events on a print-parameters form by delegating to PrintParamFormHelper. Pressing a
 * matrix link or collapse reloads the form under a window header. Validating the search box
 * reloads printable object types for the report type held in the form's tag. Matrix and
 * data-source loads add expand rows and prepare matrix rows.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Extensions;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        [LogAspect]
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string header = PrintParamFormHelper.GetPrintWindowHeader(itemEvent, FormUID);
            if (header.NullOrEmpty())
            {
                // When the model code is not a number, TryParse leaves modelCode at 0, and that 0
                // is used for the header lookup.
                _ = int.TryParse(PrintParamFormHelper.GetModelCode(FormUID), out int modelCode);
                header = PrintParamFormHelper.GetPrintWindowHeader(modelCode);
            }

            PrintParamFormHelper.LoadForm(FormUID, header);
        }

        [LogAspect]
        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string header = PrintParamFormHelper.GetPrintWindowHeader(itemEvent, FormUID);
            PrintParamFormHelper.LoadForm(FormUID, header);
        }

        [LogAspect]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Validation of any other item is ignored.
            if (itemEvent.ItemUID != PrintParamFormHelper.SearchTextBox)
                return;

            string reportType = api.uiApplication.Forms.Item(FormUID).GetTag();
            PrintParamFormHelper.LoadPrintableObjectTypes(FormUID, reportType);
        }
        [LogAspect(AttributeReplace = false)]
        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only caption-column cells get an expand row, and the row equal to the record count
            // minus one is skipped; with 5 records, row 4 gets none.
            if (itemEvent.ColUID != PrintParamFormHelper.CaptionColumn
                || itemEvent.Row == PrintParamFormHelper.GetRecordsCount(FormUID) - 1)
                return;

            PrintParamFormHelper.CreateExpandRow(FormUID, itemEvent.Row);
        }
        [LogAspect(AttributeReplace = false)]
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // On a load error the last UI error is shown and the data table is never read.
            if (itemEvent.Error)
            {
                api.uiApplication.MessageBox(api.uiApplication.GetLastErrorDescription());
                return;
            }

            DataTable dataTable = PrintParamFormHelper.GetDataTable(FormUID);
            PrintParamFormHelper.PrepareMatrixRow(dataTable);
        }
    }
}
