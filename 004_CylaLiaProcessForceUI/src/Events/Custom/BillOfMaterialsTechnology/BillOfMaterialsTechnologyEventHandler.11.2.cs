/*
 * Sets per-cell editability in a resource grid from each row's data: the U_RscType value decides
 * whether the machine code cell or a fixed set of time, rate and count columns is editable, and
 * the cycle capacity cell also depends on the U_HasCycles flag. Two helpers turn column UIDs into
 * the 1-based column numbers that SetCellEditable takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        #region Formatting

        public static string GetResourceName(string resourceCode) => ItemUtils.Technology.GetResourceName(string.Empty, resourceCode);

        public static void SetMachineCodeEditable(Grid grd)
        {
            var dt = grd.DataTable;
            var machineCodeColNum = GetGridColumnNumber(grd, "U_MachineCode");
            var cycleCapColNum = GetGridColumnNumber(grd, "U_CycleCap");
            var columns = GetGridColumnNumber(grd, new[]
            {
                "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate",
                "U_QueueRate","U_HasCycles","U_NrOfResources"
            });

            for (var i = 0; i < dt.Rows.Count; i++)
            {
                var rscType = dt.GetValue("U_RscType", i);
                // Rows with U_RscType "T" get an editable machine code and locked listed columns;
                // all other rows get the reverse.
                var isMachine = rscType == "T";
                // A "T" row keeps cycle capacity locked even when U_HasCycles is "Y".
                var hasCycles = (!isMachine && dt.GetValue("U_HasCycles", i) == "Y");
                // SetCellEditable takes 1-based row and column numbers, hence i + 1 here and the
                // +1 offsets in both helpers.
                grd.CommonSetting.SetCellEditable(i + 1, cycleCapColNum, hasCycles);
                grd.CommonSetting.SetCellEditable(i + 1, machineCodeColNum, isMachine);
                foreach (var column in columns)
                {
                    grd.CommonSetting.SetCellEditable(i + 1, column, !isMachine);
                }
            }
        }

        /// <summary>
        /// UIDs that match no column are skipped, so the result can be shorter than columnUID.
        /// </summary>
        private static List<int> GetGridColumnNumber(Grid mtx, string[] columnUID)
        {
            var result = new List<int>();
            for (var i = 0; i < mtx.Columns.Count; i++)
            {
                var gridColumn = mtx.Columns.Item(i);
                if (columnUID.Contains(gridColumn.UniqueID))
                {
                    result.Add(i + 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when no column has the UID.
        /// </summary>
        private static int GetGridColumnNumber(Grid grid, string coluid)
        {
            var c = 1;
            foreach (var col in grid.Columns)
            {
                if (((GridColumn)col).UniqueID == coluid)
                {
                    return c;
                }

                c++;
            }

            return 0;
        }

        private bool CyclesChecked(DataCell dataCell)
        {
            // Only an exact "N" counts as unchecked; any other value, including an empty string,
            // counts as checked.
            if (((string)dataCell.Value).Equals("N")) return false;
            return true;
        }
        #endregion
    }
}
