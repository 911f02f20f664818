/*
 * Runs before the context menu opens on the multiple test results form. It enables "MTR_DelRow"
 * only for a right-click on a row of "DataMtx" that is not the last data-table row. It stores that
 * row's 0-based index in the static RowNo, which MultipleTestResultsContextMenuEventHandler reads
 * when the entry is clicked. Every other case, including errors, disables the entry and sets RowNo
 * to -1.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    class MultipleTestResultsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Shared with the menu click handler; -1 means no deletable row is selected.
        /// </summary>
        public static int RowNo = -1;

        /// <summary>
        /// Creating the handler clears any index left from earlier use.
        /// </summary>
        public MultipleTestResultsContextMenuInitializer()
        {
            RowNo = -1;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            Form form = eventInfo.CurrentForm;
            Menus menus = form.Menu;
            MenuItem delRow = menus.Item("MTR_DelRow");
            try
            {
                if (eventInfo.ItemUID != "DataMtx")
                {
                    delRow.Enabled = false;
                    RowNo = -1;
                    return;
                }
                else if (eventInfo.ItemUID == "DataMtx")
                    {
                    var ds = form.DataSources;
                    var dt = ds.DataTables;
                    var data = dt.Item("Data");
                    var rows = data.Rows;
                    var items = form.Items;
                    var matrixItem = items.Item("DataMtx");
                    var dataMatrix = matrixItem.Specific as Matrix;
                    try
                    {
                        // Flushing first makes rows.Count reflect what the matrix currently shows,
                        // including unsaved edits.
                        dataMatrix.FlushToDataSource();
                        // eventInfo.Row is 1-based, so clicking matrix row 3 gives rowNo 2, and a
                        // click with Row 0 gives -1.
                        int rowNo = eventInfo.Row - 1;
                        // The last data row cannot be deleted: with 5 rows, rowNo 4 fails the test
                        // rowNo < 4 and the entry is disabled.
                        if (rowNo >= 0 && rowNo < rows.Count - 1)
                        {
                            delRow.Enabled = true;
                            RowNo = rowNo;
                        }
                        else
                        {
                            delRow.Enabled = false;
                            RowNo = -1;
                        }
                    }
                    catch
                    {
                        // Any failure reading the matrix or table leaves the entry disabled so no
                        // stale row can be deleted.
                        RowNo = -1;
                        delRow.Enabled = false;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataMatrix);
                        Memory.ReleaseComObject(matrixItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(data);
                        Memory.ReleaseComObject(dt);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(delRow);
                Memory.ReleaseComObject(menus);
                Memory.ReleaseComObject(form);
            }
            
        }

        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

        }
    }
}
