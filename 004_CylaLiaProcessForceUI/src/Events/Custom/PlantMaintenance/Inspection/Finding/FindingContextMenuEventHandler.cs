/*
 * Handles the after-click of two context-menu entries on a form with two matrices, "DeleteRow" for
 * DataMtx (bound to the "Data" table) and "DeleteCRow" for ClassMtx (bound to "Classes"). Each
 * branch reads a row index already stored in the DeletedRow user data source, removes that row
 * from the data table and reloads the matrix from it. It then moves a form in OK mode into Update
 * mode. For DataMtx, the OrgCode of the removed row is appended to the "Delete" table. The
 * branches are independent and share no state beyond the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    [EnableEvent("DORBEFEN_InsFind")]
    internal class FindingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the menu action, so the default handling runs unchanged.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [LogLevel(LogLevel.Debug)]
        [LogMethodLevel(LogLevel.Debug)]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Every UI API object below is fetched before the try so that the finally block can
            // release each of them.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.DataTables dts = ds.DataTables;
                SAPbouiCOM.DataTable table = dts.Item("Data");
                SAPbouiCOM.DataRows rows = table.Rows;
                SAPbouiCOM.DataTable deleteTable = dts.Item("Delete");
                SAPbouiCOM.DataRows deleteRows = deleteTable.Rows;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                SAPbouiCOM.UserDataSource deletedRow = uds.Item("DeletedRow");
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("DataMtx");
                SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.CommonSetting setting = mtx.CommonSetting;
                SAPbouiCOM.Columns columns = mtx.Columns;
                SAPbouiCOM.Column column = columns.Item("RowNo");
                SAPbouiCOM.Cells cells = column.Cells;
                // Row 1 of the RowNo column (matrix rows are 1-based) is later clicked to move
                // focus back into the matrix.
                SAPbouiCOM.Cell cell = cells.Item(1);
                try
                {
                    form.Freeze(true);
                    // Pushes pending matrix edits into the Data table first; otherwise the reload
                    // below would discard them.
                    mtx.FlushToDataSource();
                    string val = deletedRow.ValueEx;
                    // An empty or "-1" index means no row is selected. The return still runs the
                    // finally block, so the form is unfrozen and every object is released.
                    if (string.IsNullOrEmpty(val) || val == "-1")
                    {
                        return;
                    }

                    // The value is a 0-based DataTable index, and a non-numeric value makes
                    // Convert.ToInt32 throw.
                    int ix = Convert.ToInt32(val);
                    // OrgCode must be read before Remove, because afterwards index ix refers to
                    // the next row.
                    dynamic orgCode = table.GetValue("OrgCode", ix).ToString();
                    rows.Remove(ix);
                    deleteRows.Add();
                    // Add appends one row, so Count - 1 is that new row: a Delete table with 2
                    // rows grows to 3, and the code lands at index 2.
                    deleteTable.SetValue("Code", deleteRows.Count - 1, orgCode);
                    mtx.LoadFromDataSourceEx();
                    // After the removal, rows.Count is also the 1-based number of the last matrix
                    // row. Example: 3 rows minus 1 leaves 2, so column 1 of matrix row 2 becomes
                    // editable.
                    setting.SetCellEditable(rows.Count, 1, true);
                    // Only OK mode is switched; Add or Update mode is left as is, so a new
                    // document stays in Add mode.
                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }

                    // A failed focus click is ignored so that the deletion still counts.
                    try
                    {
                        cell.Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released child first, in the reverse order of how they were
                    // obtained, ending with the form.
                    Memory.ReleaseComObject(cell);
                    Memory.ReleaseComObject(cells);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(setting);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(deletedRow);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(deleteRows);
                    Memory.ReleaseComObject(deleteTable);
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(table);
                    Memory.ReleaseComObject(dts);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }

            // Same flow as DeleteRow, without a Delete table record or cell handling.
            if (menuEvent.MenuUID == "DeleteCRow")
            {
                SAPbouiCOM.Form form = menuEvent.CurrentForm;
                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.DataTables dts = ds.DataTables;
                SAPbouiCOM.DataTable table = dts.Item("Classes");
                SAPbouiCOM.DataRows rows = table.Rows;
                SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
                SAPbouiCOM.UserDataSource deletedRow = uds.Item("DeletedRow");
                SAPbouiCOM.Items items = form.Items;
                SAPbouiCOM.Item item = items.Item("ClassMtx");
                SAPbouiCOM.Matrix mtx = item.Specific as SAPbouiCOM.Matrix;
                try
                {
                    form.Freeze(true);
                    mtx.FlushToDataSource();
                    string val = deletedRow.ValueEx;
                    if (string.IsNullOrEmpty(val) || val == "-1")
                    {
                        return;
                    }

                    int ix = Convert.ToInt32(val);
                    rows.Remove(ix);
                    mtx.LoadFromDataSourceEx();

                    if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);

                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(deletedRow);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(table);
                    Memory.ReleaseComObject(dts);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
