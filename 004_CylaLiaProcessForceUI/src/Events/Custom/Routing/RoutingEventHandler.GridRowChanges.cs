/*
 * Keeps the routing form's property and resource grids in step with the chosen operation. Before a
 * grid's data table is refilled, its rows are written back to the matching DB data source
 * (@DORBEFEN_RTG2 or @DORBEFEN_RTG3) so edits are kept. The table is then reloaded with only the
 * rows whose U_RtgOprCode matches the selection, and name columns are filled. After a resource
 * reload, cell editability is set per row from resource type and cycle flag. Both entry points
 * freeze the form and unfreeze it in finally; grid column numbers used with CommonSetting are
 * 1-based, hence the +1 offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    partial class RoutingEventHandler: ApplicationItemEvent
    {
        public static void OperationsRowChanged(Form frm, int rownum)
        {
            try
            {
                frm.Freeze(true);
                // Row numbers here are 1-based (the data source is read at rownum - 1), so 0
                // selects no operation; returning still runs the finally that unfreezes the form.
                if (rownum == 0)
                    return;

                // Property rows for all operations live in @DORBEFEN_RTG2, and the grid's OprPrpDT
                // holds only the current operation's subset; the subset is written back before
                // being replaced so edits are kept.
                DataTable dt = frm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");

                List<string> oUserFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbds, oUserFieldsList);

                // Example: selecting row 3 reads the operation code from index 2 of
                // @DORBEFEN_RTG1.
                string code = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG1").GetValue("U_RtgOprCode", rownum - 1);
                var dictionary = new Dictionary<string, string>();
                // Trimmed so the filter key has no surrounding spaces when matched against stored
                // rows.
                dictionary.Add("U_RtgOprCode", code.Trim());

                dt.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, dbds, dictionary, null);

                FillOperationPrpNames(dt);
                FillWordCodesNames(dt);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        public static void ResourceComboBoxChanged(Form frm, object new_Value, bool copyFromDB = true)
        {
            try
            {
                frm.Freeze(true);
                DataTable dt = frm.DataSources.DataTables.Item("OprRscDT");
                string mdStyle;
                DBDataSource dbds = frm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                Dictionary<string, string> dictionary;
                // When false, edits in OprRscDT are not written back to @DORBEFEN_RTG3, and the
                // table is not emptied here.
                if (copyFromDB)
                {
                   List<string> oUserFieldsList = new List<string> { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                   DataTableDbDataSourceTools.CopyDataTableToDBDataSource(dt, dbds, oUserFieldsList);
                   dt.Rows.Clear();
                }
                // Runs before the N/A check, so it is called even when no operation is selected.
                ResourcesRowChanged(frm, -1,false);

                // For "N/A" the method stops here; OprRscDT stays empty only if copyFromDB cleared
                // it above.
                if (new_Value.ToString() == "N/A")
                    return;

                dictionary = new Dictionary<string, string>();
                dictionary.Add("U_RtgOprCode", new_Value.ToString().Trim());

                dt.Rows.Clear();
                DataTableDbDataSourceTools.CopyDbDataSourceToDataTable(dt, dbds, dictionary, null);

                FillResourceNames(dt);
                FillIssueMethod(dt);

                // FillOcrCodesUnified runs only when the MDStyle value read from OADM is "U".
                mdStyle = QueryManager.ExecuteSimpleQuery<string>("", "OADM", "MDStyle");
                if (!string.IsNullOrEmpty(mdStyle) && mdStyle == "U" )
                {
                    FillOcrCodesUnified(dt);
                }

                SetMachineCodeEditable((Grid)frm.Items.Item("rtgRscGrd").Specific);
            }
            finally
            {
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Sets per-row editability from the data table. A row whose U_RscType is "T" gets an
        /// editable U_MachineCode and locked time, rate, U_HasCycles and U_CycleCap cells. Any
        /// other type locks U_MachineCode, unlocks the time and rate cells, and unlocks U_CycleCap
        /// only when U_HasCycles is "Y". Example: type other than "T" with U_HasCycles "N" leaves
        /// U_CycleCap locked.
        /// </summary>
        public static void SetMachineCodeEditable(Grid grd)
        {
            DataTable dt = grd.DataTable;
            int machineCodeColNum = GetGridColumnNumber(grd, "U_MachineCode");
            List<int> colsToDisable = GetGridColumnNumber(grd, new string[] { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate", "U_QueueRate", "U_HasCycles" });
            int cyclecapColNum = GetGridColumnNumber(grd, "U_CycleCap");
            CommonSetting commSetting = grd.CommonSetting;

            for (int row = 0; row < dt.Rows.Count; row++)
            {
                dynamic rscType = dt.GetValue("U_RscType",row);
                dynamic disableMachineCode = rscType == "T";
                commSetting.SetCellEditable(row+1, machineCodeColNum, disableMachineCode);
                foreach (int coltodisable in colsToDisable)
                    commSetting.SetCellEditable(row+1, coltodisable, !disableMachineCode);
                if (disableMachineCode)
                    commSetting.SetCellEditable(row+1, cyclecapColNum, !disableMachineCode);
                else
                {
                    dynamic hasCycles = dt.GetValue("U_HasCycles", row);
                    dynamic dontDisableCycleCap = hasCycles == "Y";
                    commSetting.SetCellEditable(row+1, cyclecapColNum, dontDisableCycleCap);
                }
            }
        }

        /// <summary>
        /// Returns the 1-based positions, in grid order, of every column whose UniqueID is in
        /// columnUID; names with no matching column are left out.
        /// </summary>
        private static List<int> GetGridColumnNumber(Grid mtx, string[] columnUID)
        {
            List<int> ret = new List<int>();
            var gridColumns = mtx.Columns;
            var cnt = gridColumns.Count;
            for (int col = 0; col < cnt; col++)
            {
                var column = gridColumns.Item(col);
                if (columnUID.Contains(column.UniqueID))
                {
                    ret.Add(col + 1);
                }
            }
            return ret;
        }

        /// <summary>
        /// Only rows with a non-empty U_RscCode are changed; the rest keep their current
        /// editability.
        /// </summary>
        private static void SetCapacityCyclesCellStatus(Grid resgrd)
        {
           var dt = resgrd.DataTable;
            var rowsCnt = dt.Rows.Count;
            var rscCodeColumn = dt.Columns.Item("U_RscCode");
            var hasCyclesColumn = dt.Columns.Item("U_HasCycles");
            var cycleCapColumn = dt.Columns.Item("U_CycleCap");
            var cmS= resgrd.CommonSetting;
            var colNum = GetGridColumnNumber(resgrd, "U_CycleCap");

            for (int row = 0; row < rowsCnt; row++)
            {
                var rscno = rscCodeColumn.Cells.Item(row).Value;
                // Here any U_HasCycles value other than "N" unlocks U_CycleCap, unlike
                // SetMachineCodeEditable, which needs "Y".
                if (IsValueNotEmpty(rscno))
                    cmS.SetCellEditable(row + 1, colNum, CyclesChecked(hasCyclesColumn.Cells.Item(row)));
             }
        }

        /// <summary>
        /// Returns the 1-based position of the first column with this UniqueID, or 0 if none
        /// matches.
        /// </summary>
        private static int GetGridColumnNumber(Grid grid, string coluid)
        {
            int ColNum = 1;
            foreach (GridColumn col in grid.Columns)
            {

                if (col.UniqueID == coluid)
                {
                    return ColNum;
                }
                ColNum++;

            }
            return 0;
        }

        private static Boolean CyclesChecked(DataCell dataCell)
        {
            // Expects the cell value to be a string; anything but "N", including an empty value,
            // counts as checked.
            if(  ((string) dataCell.Value).Equals("N"))
            {
                return false;
            }

            return true;
        }
    }
}
