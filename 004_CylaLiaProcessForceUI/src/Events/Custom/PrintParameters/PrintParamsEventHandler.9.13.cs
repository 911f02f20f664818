/*
 * Handles matrix events for a print-parameters form. Link-pressed and collapse-pressed events both
 * go through ChangeOperationRow. For "PO" or "Case" types, it copies the Operation value into
 * hasParent for the selected row of the OPDT data table, then reloads the matrix. Validation calls
 * filterPrintOrderPendingsMatrixByWC, and both load events call
 * highlightPrintOrderPendingMatrixCells.
 */
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using CylaLia.ProcessForce.Database;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.PrintParameters.MatrixModels;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters {
    partial class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChangeOperationRow(FormUID, ref itemEvent);
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            ChangeOperationRow(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Works on UIAPIRawForm rather than a form looked up by FormUID, and changes nothing for
        /// other type values or out-of-range event rows.
        /// </summary>
        private void ChangeOperationRow(string FormUID, ref PItemEvent itemEvent) {
            var form = UIAPIRawForm;
            var dataSource = form.DataSources.UserDataSources.Item("fldType");
            if (!(dataSource.Value == "PO" || dataSource.Value == "Case"))
            return;
            var OPDataTable = form.DataSources.DataTables.Item("OPDT");
            var columnOperation = OPDataTable.Columns.Item("Operation");
            var matrix = new PrintOrderForm(form).GetMatrixItem() as Matrix;
            if (!MatrixRowSelected(matrix, itemEvent))
                return;
            var rowIndex = GetMatrixPondingSelectedRowIndex(matrix);
            // The matrix is reloaded after this write so that it shows the new hasParent value.
            OPDataTable.SetValue("hasParent", rowIndex, columnOperation.GetValue(rowIndex));
            matrix.LoadFromDataSource();
        }

        private bool MatrixRowSelected(Matrix matrix, PItemEvent itemEvent)
        {
            var matrixRowsCount = matrix.RowCount;
            // With RowCount 5, an event on row 6 returns false, while rows up to 5, including 0,
            // pass.
            if (itemEvent.Row > matrixRowsCount)
                return false;
            return true;
        }
        private int GetMatrixPondingSelectedRowIndex(Matrix matrix) {

            // This counts the rows that come before the row returned by
            // GetNextSelectedRow, and stays 0 when no row is selected.
            var result = 0;
            var selectedRow = matrix.GetNextSelectedRow();
            // A returned row of 4 gives index 3, while a result of 0 or less leaves index 0, so
            // the first data-table row is written.
            if (selectedRow > 0)
                result = selectedRow - 1;
            return result;
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            filterPrintOrderPendingsMatrixByWC(FormUID, ref itemEvent);
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            highlightPrintOrderPendingMatrixCells(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Both load events repeat the highlighting so the cells are marked again after the data
        /// changes.
        /// </summary>
        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            highlightPrintOrderPendingMatrixCells(FormUID, ref itemEvent);
        }
    }
}
