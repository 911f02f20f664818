using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    // Written from its caller (the distribution rule selection screen's handler, after it wrote the
    // rules into the order's resource lines) and the repeats that hold it
    // (ManufacturingOrderEventHandler.11.cs, .5.3.cs): only the grid refresh they share.
    partial class ManufacturingOrderEventHandler
    {
        /// <summary>
        /// Shows in the resource grid the resources (@DORBEFEN_MOR16) of the one operation selected in the
        /// operation matrix, after writing the grid's edits back to them when SaveCurentValues; with no
        /// or several operations selected the grid is emptied.
        /// </summary>
        internal static void OperationMatrixSelectionChanging(Form form, bool SaveCurentValues = true)
        {
            DataTable grid = form.DataSources.DataTables.Item("OprRscGrdDT");
            DBDataSource operations = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR12");
            DBDataSource resources = form.DataSources.DBDataSources.Item("@DORBEFEN_MOR16");
            var keys = new List<string> { "U_RtgCode", "U_OprCode", "U_RtgOprCode" };
            if (SaveCurentValues)
            {
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(grid, resources, keys);
            }
            var matrix = (Matrix)form.Items.Item("Operation").Specific;
            int row = matrix.GetNextSelectedRow(0, BoOrderType.ot_RowOrder);
            grid.Rows.Clear();
            if (row < 1 || matrix.GetNextSelectedRow(row, BoOrderType.ot_RowOrder) > 0)
            {
                return;
            }
            var conditions = new Dictionary<string, string>();
            foreach (string key in keys)
            {
                conditions.Add(key, operations.GetValue(key, row - 1).Trim());
            }
            DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(grid, resources, conditions);
        }
    }
}
