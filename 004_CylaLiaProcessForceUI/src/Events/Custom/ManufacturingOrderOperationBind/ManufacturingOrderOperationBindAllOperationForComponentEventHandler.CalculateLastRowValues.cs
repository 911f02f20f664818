/*
 * Recalculates the last row of an operation-bind table so its ratio and quantity take up what the
 * earlier rows leave of a total ratio of 1 and of the full quantity, then writes them to the
 * matching form data line and the table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrderOperationBind
{
    partial class ManufacturingOrderOperationBindAllOperationForComponentEventHandler : ApplicationItemEvent
    {
        private void CalculateLastRowValues(Form form, dynamic udo, DataTable datatable, int rowNumber, decimal fullQuantity)
        {
            if (!ItemUtils.CanAutoCalcRatio("")) return;
            var rowCount = datatable.Rows.Count;
            var lastRowIdx = rowCount - 1;
            // With fewer than two rows there is no earlier row to subtract from.
            if (rowCount < 2)
                return;
            var lastRowRatio = (decimal)1.0;
            var lastRowQuantity = fullQuantity;

            // Example: full quantity 10, earlier ratios 0.3 and 0.5, quantities 3 and 5, leave 0.2
            // and 2.
            for (int i = 0; i < lastRowIdx; i++)
            {
                lastRowRatio -= (decimal)datatable.GetValue("Ratio", i);
                lastRowQuantity -= (decimal)datatable.GetValue("Quantity", i);
            }
            // If earlier rows exceed either total, both values become zero together.
            if (lastRowRatio < (decimal)0 || lastRowQuantity < (decimal)0)
            {
                lastRowQuantity = 0;
                lastRowRatio = 0;
            }

            var lastWcCode = datatable.GetValue("Routing", lastRowIdx).Trim();
            var lastOperatingPlan = datatable.GetValue("RtgOprCode", lastRowIdx).ToString().Trim();
            var lastDirect = datatable.GetValue("Direct", lastRowIdx).Trim();
            var lastOOPRCode = datatable.GetValue("IOOPRCode", lastRowIdx).ToString().Trim();
            // Routing, operation plan, direct flag and operation code find the line; without a
            // match the table stays unchanged.
            var line = GetLineFromFormDataHolder(form, udo, lastWcCode, lastOperatingPlan, lastDirect, lastOOPRCode);
            if (line != null)
            {
                line.U_Ratio = (double)lastRowRatio;
                datatable.SetValue("Ratio", lastRowIdx, line.U_Ratio);
                line.U_Quantity = (double)lastRowQuantity;
                datatable.SetValue("Quantity", lastRowIdx, line.U_Quantity);
                ConnectionHolder.Application.SetStatusBarMessage(Translation.GetTranslatedMessage("DORBEFEN_OperationBindAllOperationForComponent_LastRowWasCalculatedAutomatically"), BoMessageTime.bmt_Short);
            }
        }
    }
}
