/*
 * Handles the click on the two row-deletion context menu entries, after the click, on forms that
 * carry the same EnableEvent value as FindingContextMenuInitializer. It reads the zero-based row
 * index that the right-click handler stored in the DeletedRow user data source. It then removes
 * that row from the backing data table, reloads the matrix and moves the form from OK to update
 * mode. DeleteRow works on the Data table and DataMtx, and also records the removed row's OrgCode
 * in the Delete table; DeleteCRow works on Classes and ClassMtx. Every COM object obtained is
 * released in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.Finding
{
    [EnableEvent("DORBEFEN_InsFind")]
    class FindingContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                // All COM wrappers are fetched before the try so the finally block can release
                // each of them, including the cell at row 1 of the RowNo column.
                Form form = menuEvent.CurrentForm;
                DataSource ds = form.DataSources;
                DataTables dTs = ds.DataTables;
                DataTable findingsDT = dTs.Item("Data");
                DataRows findingsRows = findingsDT.Rows;
                DataTable orgCodeDT = dTs.Item("Delete");
                DataRows orgCodeRows = orgCodeDT.Rows;
                UserDataSources uds = ds.UserDataSources;
                UserDataSource uds_delete = uds.Item("DeletedRow");
                Items items = form.Items;
                Item mtxItem = items.Item("DataMtx");
                SAPbouiCOM.Matrix mtxFind = mtxItem.Specific as SAPbouiCOM.Matrix;
                CommonSetting commonSetting = mtxFind.CommonSetting;
                Columns columns = mtxFind.Columns;
                Column col = columns.Item("RowNo");
                SAPbouiCOM.Cells cells = col.Cells;
                Cell firstCell = cells.Item(1);
                try
                {
                    // Freezing stops the form redrawing during the flush, removal and reload; the
                    // finally block unfreezes it even on the early return below.
                    form.Freeze(true);
                    // Flushing first copies unsaved matrix edits into the Data table, so the
                    // reload after the removal does not discard them.
                    mtxFind.FlushToDataSource();
                    var rowNo = uds_delete.ValueEx;
                    // An empty value or -1 means the right-click did not land on a deletable row,
                    // so nothing is removed and the form is left unchanged.
                    if (string.IsNullOrEmpty(rowNo) || rowNo == "-1")
                    {
                        return;
                    }
                    int rowToDelete = Convert.ToInt32(rowNo);
                    // The OrgCode has to be read before the row is removed; for example,
                    // DeletedRow "2" reads OrgCode from table index 2, which is the third matrix
                    // row.
                    var orgCodeId = findingsDT.GetValue("OrgCode", rowToDelete).ToString();
                    findingsRows.Remove(rowToDelete);
                    // Each deletion appends one row to the Delete table and writes the code at
                    // that new last index, so deleted codes accumulate in deletion order.
                    orgCodeRows.Add();
                    orgCodeDT.SetValue("Code", orgCodeRows.Count - 1, orgCodeId);
                    mtxFind.LoadFromDataSourceEx();
                    // After the removal, Count is the new row total, so this targets the matrix
                    // row whose number equals it, in column 1; with 4 rows left, row 4, column 1
                    // becomes editable.
                    commonSetting.SetCellEditable(findingsRows.Count, 1, true);
                    // Removing data table rows does not change the form mode by itself, so OK mode
                    // is switched to update mode here to mark the form as changed.
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    // The click on the first RowNo cell is best effort: any exception it raises is
                    // ignored, and the deletion stands.
                    try
                    {
                        firstCell.Click(BoCellClickType.ct_Regular);
                    }
                    catch { };
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(firstCell);
                    Memory.ReleaseComObject(cells);
                    Memory.ReleaseComObject(col);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(commonSetting);
                    Memory.ReleaseComObject(mtxFind);
                    Memory.ReleaseComObject(mtxItem);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(uds_delete);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(orgCodeRows);
                    Memory.ReleaseComObject(orgCodeDT);
                    Memory.ReleaseComObject(findingsRows);
                    Memory.ReleaseComObject(findingsDT);
                    Memory.ReleaseComObject(dTs);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
            // Class-row deletion follows the same flush, check, remove, reload and mode steps on
            // the Classes table and ClassMtx, but it records no code and sets no cell editable.
            if (menuEvent.MenuUID == "DeleteCRow")
            {
                Form form = menuEvent.CurrentForm;
                DataSource ds = form.DataSources;
                DataTables dTs = ds.DataTables;
                DataTable classesDT = dTs.Item("Classes");
                DataRows classesRows = classesDT.Rows;
                UserDataSources uds = ds.UserDataSources;
                UserDataSource uds_delete = uds.Item("DeletedRow");
                Items items = form.Items;
                Item mtxItem = items.Item("ClassMtx");
                SAPbouiCOM.Matrix mtxClass = mtxItem.Specific as SAPbouiCOM.Matrix;
                try
                {
                    form.Freeze(true);
                    mtxClass.FlushToDataSource();
                    var rowNo = uds_delete.ValueEx;
                    if (string.IsNullOrEmpty(rowNo) || rowNo == "-1")
                    {
                        return;
                    }
                    int rowToDelete = Convert.ToInt32(rowNo);
                    classesRows.Remove(rowToDelete);
                    mtxClass.LoadFromDataSourceEx();
                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(mtxClass);
                    Memory.ReleaseComObject(mtxItem);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(uds_delete);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(classesRows);
                    Memory.ReleaseComObject(classesDT);
                    Memory.ReleaseComObject(dTs);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }
            }
        }
    }
}
