/*
 * Sets per-cell editability on a routing resource grid. For each data-table row, the resource type
 * and the cycle flag decide whether the machine code, the time and rate columns and the cycle
 * capacity cell can be edited. Helper methods turn column unique IDs into the 1-based positions
 * that CommonSetting.SetCellEditable expects. Row indexes are shifted by one in the same way, from
 * the data table to the grid.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    internal class RoutingEventHandler : ApplicationItemEvent
    {
        [Log]
        public static void SetMachineCodeEditable(Grid grd)
        {
            //Machineline - Zmiana trybu wypisywania wartosci, edytowalności pól.
            var dt = grd.DataTable;
            int mcColNumber = GetGridColumnNumber(grd, "U_MachineCode");

            List<int> TimeCols = GetGridColumnNumber(grd, new[] { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate", "U_QueueRate", "U_HasCycles" });

            int CapCol = GetGridColumnNumber(grd, "U_CycleCap");

            var cmnsett = grd.CommonSetting;
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var Type = dt.GetValue("U_RscType", i);
                // A "T" row makes only the machine code editable, and the time and rate columns
                // get the opposite state.
                var MachineCode = Type == "T";
                cmnsett.SetCellEditable(i + 1, mcColNumber, MachineCode);


                foreach (var col in TimeCols)
                {
                    cmnsett.SetCellEditable(i + 1, col, !MachineCode);
                }
                if (MachineCode)
                {
                    // MachineCode is true here, so the capacity cell is always locked for "T"
                    // rows.
                    cmnsett.SetCellEditable(i + 1, CapCol, !MachineCode);
                }
                else
                {
                    // Other rows unlock capacity only when U_HasCycles is exactly "Y", so "N",
                    // empty or any other value locks it.
                    var hasCycle = dt.GetValue("U_HasCycles", i);
                    var hasCyclevalue = hasCycle == "Y";
                    cmnsett.SetCellEditable(i + 1, CapCol, hasCyclevalue);
                }

            }
        }

        /// <summary>
        /// Positions follow the grid's column order, not the array order, and IDs with no match are
        /// left out, so the list can be shorter than the input.
        /// </summary>
        private static List<int> GetGridColumnNumber(Grid mtx, string[] columnUID)
        {
            List<int> Cols = new List<int>();
            var column = mtx.Columns;
            int count = column.Count;
            for (int i = 0; i < count; i++)
            {
                GridColumn col = column.Item(i);
                if (columnUID.Contains(col.UniqueID))
                {
                    // Item takes a 0-based index, while SetCellEditable expects 1-based columns.
                    Cols.Add(i + 1);
                }
            }
            return Cols;
        }

        private static void SetCapacityCyclesCellStatus(Grid resgrd)
        {
            var dt = resgrd.DataTable;
            var rc = dt.Rows.Count;
            DataColumn resc = dt.Columns.Item("U_RscCode");
            DataColumn fhc = dt.Columns.Item("U_HasCycles");

            var cac = dt.Columns.Item("U_CycleCap");


            var cmnsett = resgrd.CommonSetting;
            var cactifillcol = GetGridColumnNumber(resgrd, "U_CycleCap");

            for (int i = 0; i < rc; i++)
            {
                var value = resc.Cells.Item(i).Value;
                // Rows with an empty resource code keep their current editability.
                if (IsValueNotEmpty(value))
                    cmnsett.SetCellEditable(i + 1, cactifillcol, CyclesChecked(fhc.Cells.Item(i)));
            }
        }

        /// <summary>
        /// Counts from 1 while walking the columns, so the third column yields 3, and 0 means no
        /// column matched.
        /// </summary>
        private static int GetGridColumnNumber(Grid grid, string coluid)
        {
            var hasCyclesCol = 1;
            foreach (var column in grid.Columns)
            {
                var col = (GridColumn)column;
                if (col.UniqueID == coluid)
                    return hasCyclesCol;
                hasCyclesCol++;
            }
            return 0;
        }

        private static bool CyclesChecked(DataCell dataCell)
        {
            // Any value other than "N", including empty, counts as checked.
            return !((string)dataCell.Value).Equals("N");
        }
    }
}
