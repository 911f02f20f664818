/*
 * Handles a checkbox click in one of two selection grids so that, in the form's DB data source, at
 * most one row per routing operation stays flagged for time calculation. The clicked row's routing
 * code, operation code, direction and I/O operation code key that update. When the box is ticked,
 * the same checkbox is also cleared in every other row of both grids. Finally, the issue-type
 * column of the operation resource grid is locked or unlocked. The form stays frozen throughout
 * and is unfrozen in a finally block.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {


        public void TimeCalculationCbChecked(string FormUID, PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                form.Freeze(true);


                Grid grid = form.Items.Item(itemEvent.ItemUID).Specific;
                var dataTable = grid.DataTable;
                // The grid row can differ from the data table row when the grid is sorted or
                // grouped, so it is mapped first.
                var row = grid.GetDataTableRowIndex(itemEvent.Row);
                var RtgCode = dataTable.GetValue("U_RtgCode", row).Trim();
                var RtgOprCode = dataTable.GetValue("U_RtgOprCode", row).ToString().Trim();
                var Direction = dataTable.GetValue("U_Direction", row).Trim();
                var IOOprCode = dataTable.GetValue("U_IOOprCode", row).ToString().Trim();
                // This is the clicked column's new value ("Y" or "N"), and it is the value written
                // to matching rows below.
                var isVisible = dataTable.GetValue(itemEvent.ColUID, row);
                var dtSource = form.DataSources.DBDataSources.Item("@DORBEFEN_BOM14");
                for (var i = 0; i < dtSource.Size; i++)
                {
                    var dsRtgCode = dtSource.GetValue("U_RtgCode", i).Trim();
                    var dsRtgOprCode = dtSource.GetValue("U_RtgOprCode", i).Trim();
                    var dsDirection = dtSource.GetValue("U_Direction", i).Trim();
                    var dsIOOprCode = dtSource.GetValue("U_IOOprCode", i).Trim();

                    // Only a row matching all four keys receives the clicked value.
                    if (dsRtgCode == RtgCode && RtgOprCode == dsRtgOprCode && RtgOprCode == dsRtgOprCode &&
                        Direction == dsDirection && dsIOOprCode == IOOprCode)
                    {
                        dtSource.SetValue("U_InTimeCalc", i, isVisible);


                    }
                    else
                    {
                        // Other directions or I/O operations of the same routing operation are
                        // cleared; ticking routing R, operation 10 sets every other R/10 row to
                        // "N".
                        if (dsRtgCode == RtgCode && RtgOprCode == dsRtgOprCode && RtgOprCode == dsRtgOprCode)
                        {
                            dtSource.SetValue("U_InTimeCalc", i, "N");
                        }
                    }
                }
                if (isVisible == "Y")
                {
                    // Only ticking clears other grid rows; unticking changes nothing further in
                    // the grids.
                    for (int i = 0; i < dataTable.Rows.Count; i++)
                    {
                        if (i != row)
                        {
                            dataTable.SetValue(itemEvent.ColUID, i, "N");
                        }
                    }

                    // Chooses the other of the two selection tables; its rows with an empty
                    // U_ItemCode are left unchanged.
                    var dataTblToChangeSelection = form.DataSources.DataTables.Item(dataTable.UniqueID == "OBSelOut" ? "OBSelIN" : "OBSelOut");
                    for (int i = 0; i < dataTblToChangeSelection.Rows.Count; i++)
                    {
                        if (!string.IsNullOrEmpty(dataTblToChangeSelection.GetValue("U_ItemCode", i)))
                        {
                            dataTblToChangeSelection.SetValue(itemEvent.ColUID, i, "N");
                        }
                    }
                }
                // Only the first row is compared, so the lock applies only while the operation
                // grid shows the clicked routing operation.
                var dataTable14 = itemEvent.CurrentForm.DataSources.DataTables.Item("OprGrdDT");
                if (dataTable14.Rows.Count > 0)
                {
                    var opRtgCode = dataTable14.GetValue("U_RtgCode", 0);
                    var opRtgOprCode = dataTable14.GetValue("U_RtgOprCode", 0);
                    if (opRtgCode == RtgCode && opRtgOprCode.ToString() == RtgOprCode)
                    {
                        var Column = (itemEvent.CurrentForm.Items.Item("OprRscGrd").Specific as Grid).Columns.Item("U_IssueType");
                        Column.Editable = isVisible != "Y";
                    }

                }
            }
            finally
            {
                // Runs even if a lookup throws, so the form is never left frozen.
                form.Freeze(false);
            }

        }
    }
}
