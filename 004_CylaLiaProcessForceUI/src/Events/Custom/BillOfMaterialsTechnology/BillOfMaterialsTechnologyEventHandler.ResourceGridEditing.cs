/*
 * Sets per-row cell editability in a resource grid from each row's resource type and cycles flag,
 * with helpers that map column UIDs to the 1-based column numbers the grid's cell settings expect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Delegates to the technology helper, passing an empty string as its first argument.
        /// </summary>
        public static string GetResourceName(string resourceCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceName(string.Empty, resourceCode);
        }

        public static void SetMachineCodeEditable(SAPbouiCOM.Grid grd)
        {
            SAPbouiCOM.DataTable dt = grd.DataTable;
            // Both lookups give 0 when the UID is absent.
            int machineCol = GetGridColumnNumber(grd, "U_MachineCode");
            int CycleCapCol = GetGridColumnNumber(grd, "U_CycleCap");

            List<int> disabledColumns = GetGridColumnNumber(grd
, new string[] { "U_QueueTime", "U_SetupTime", "U_RunTime", "U_StockTime", "U_RunRate", "U_SetupRate", "U_StockRate", "U_QueueRate", "U_HasCycles", "U_NrOfResources" });
            // Grid rows are addressed from 1, so each data-table row i maps to row i + 1.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                var rscType = dt.GetValue("U_RscType", i);
                dynamic cellVal = rscType == "T";
                bool machineIsEditable;
                // Example: a "T" row has a locked cycle capacity, while any other row can edit it
                // only when U_HasCycles is "Y".
                if (!cellVal)
                {
                    machineIsEditable = (bool)(dt.GetValue("U_HasCycles", i) == "Y");
                }
                else
                    machineIsEditable = false;
                grd.CommonSetting.SetCellEditable(i + 1, CycleCapCol, machineIsEditable);
              
                //zablokowanie kolumn
                grd.CommonSetting.SetCellEditable(i + 1, machineCol, cellVal);
                // These columns take the opposite of the machine-code setting, so a "T" row edits
                // the machine code and locks the ten time, rate and cycle columns, and every other
                // row does the reverse.
                foreach (var item in disabledColumns)
                {
                    grd.CommonSetting.SetCellEditable(i + 1, item, !cellVal);
                }

            }

        }
        /// <summary>
        /// Returns the 1-based positions of all matching columns in grid order, and an empty list
        /// if none match.
        /// </summary>
        private static List<int> GetGridColumnNumber(SAPbouiCOM.Grid mtx, string[] columnUID)
        {
            List<int> res = new List<int>();
            for (int c = 0; c < mtx.Columns.Count; c++)
            {
                SAPbouiCOM.GridColumn col = mtx.Columns.Item(c);
                if (columnUID.Contains(col.UniqueID))
                {
                    res.Add(c + 1);
                }
            }
            return res;
        }
        /// <summary>
        /// Returns the 1-based position of the first column with this UID.
        /// </summary>
        private static int GetGridColumnNumber(SAPbouiCOM.Grid grid, string coluid)
        {
            int colNum = 1;
            foreach (SAPbouiCOM.GridColumn gridColumn in grid.Columns)
            {
                if (gridColumn.UniqueID == coluid)
                {
                    return colNum;
                }
                colNum++;
            }
            return 0;
        }
        /// <summary>
        /// Any value except exactly "N", an empty one included, counts as checked.
        /// </summary>
        private bool CyclesChecked(SAPbouiCOM.DataCell dataCell)
        {
            if (((string)dataCell.Value).Equals("N"))
                return false;
            return true;
        }
    }
}
