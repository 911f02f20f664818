/*
 * Handles a tick or untick of a time-calculation checkbox in a grid on the bill-of-materials
 * technology form and copies it into the form's "@DORBEFEN_BOM14" database data source. The
 * clicked row's routing code, operation code, direction and IO operation code pick the matching
 * data source row, which gets the new value, while other rows of that routing operation get "N".
 * On a tick, the column is cleared in every other grid row and in each item row of the other tab's
 * table.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public void TimeCalculationCbChecked(string FormUID, PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                form.Freeze(true);
                var grid = (SAPbouiCOM.Grid)form.Items.Item(itemEvent.ItemUID).Specific;
                var dt = grid.DataTable;
                // Grid rows and data table rows can differ (for example in a grouped grid), so the
                // event row is mapped before values are read.
                var realRowIndex = grid.GetDataTableRowIndex(itemEvent.Row);
                var rtgCode = dt.GetValue("U_RtgCode", realRowIndex).Trim();
                var rtgOprCode = dt.GetValue("U_RtgOprCode", realRowIndex).ToString().Trim();
                var direction = dt.GetValue("U_Direction", realRowIndex).Trim();
                var rtgIOOprCode = dt.GetValue("U_IOOprCode", realRowIndex).ToString().Trim();
                var value = dt.GetValue(itemEvent.ColUID, realRowIndex);
                var BOMTechnologyDS = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");

                for (int i = 0; i < BOMTechnologyDS.Size; i++)
                {
                    string armRtgCode = BOMTechnologyDS.GetValue("U_RtgCode", i).Trim();
                    string armRtgOprCode = BOMTechnologyDS.GetValue("U_RtgOprCode", i).Trim();
                    string armDirection = BOMTechnologyDS.GetValue("U_Direction", i).Trim();
                    string armRtgIOOprCode = BOMTechnologyDS.GetValue("U_IOOprCode", i).Trim();

                    // Full key match means the edited row; continue skips the reset below.
                    if (armRtgCode == rtgCode && rtgOprCode == armRtgOprCode && rtgOprCode == armRtgOprCode && direction == armDirection && armRtgIOOprCode == rtgIOOprCode)
                    {
                        BOMTechnologyDS.SetValue("U_InTimeCalc", i, value);
                        continue;
                    }

                    // Same routing and operation but another direction or IO operation is reset to
                    // "N".
                    if (armRtgCode == rtgCode && rtgOprCode == armRtgOprCode && rtgOprCode == armRtgOprCode)
                    {
                        BOMTechnologyDS.SetValue("U_InTimeCalc", i, "N");
                    }
                }

                if (value == "Y")
                {
                    // block the other rows
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        if (i != realRowIndex)
                        {
                            dt.SetValue(itemEvent.ColUID, i, "N");
                        }                        
                    }

                    // block the other tab
                    var targetDt = form.DataSources.DataTables.Item(dt.UniqueID == "OBSelOut" ? "OBSelIN" : "OBSelOut");
                    for (int i = 0; i < targetDt.Rows.Count; i++)
                    {
                        // Rows with no item code are left untouched.
                        if (!string.IsNullOrEmpty(targetDt.GetValue("U_ItemCode", i)))
                        {
                            targetDt.SetValue(itemEvent.ColUID, i, "N");
                        }
                    }
                }
            }
            finally
            {
                // Unfreezing in finally keeps an exception from leaving the form frozen.
                form.Freeze(false);
            }
        }
    }
}
