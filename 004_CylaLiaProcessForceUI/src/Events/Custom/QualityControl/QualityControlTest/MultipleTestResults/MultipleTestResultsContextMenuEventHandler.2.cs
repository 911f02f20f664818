/*
 * Handles a click on the "MTR_DelRow" context menu entry of the multiple test results form. After
 * the user confirms, it deletes the matrix row whose 0-based index
 * MultipleTestResultsContextMenuInitializer.RowNo recorded during the right-click. It then
 * renumbers the "RowNo" column of the "Data" table, reloads the matrix, and recolors rows and
 * refreshes statistics from the deleted position down. The shared static RowNo is reset to -1 on
 * every pass through this menu branch, so a later click cannot reuse a stale index.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    class MultipleTestResultsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "MTR_DelRow")
            {
                try
                {
                    // RowNo stays -1 when the right-click was outside "DataMtx", on the last data
                    // row, or failed, so nothing is deleted then.
                    if (MultipleTestResultsContextMenuInitializer.RowNo >= 0)
                    {
                        Form form = menuEvent.CurrentForm;
                        var ds = form.DataSources;
                        var dt = ds.DataTables;
                        var data = dt.Item("Data");
                        var rows = data.Rows;
                        var items = form.Items;
                        var matrixItem = items.Item("DataMtx");
                        var dataMatrix = matrixItem.Specific as Matrix;
                        var matrixSettings = dataMatrix.CommonSetting;
                        try
                        {
                            // MessageBox returns the 1-based number of the pressed button, so 1
                            // means the first button, "Yes".
                            if (ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MultipleTestResults_DoYouWantToDeleteThisRow"), 2, Translation.GetTranslatedMessage("Yes"), Translation.GetTranslatedMessage("No"), string.Empty) == 1)
                            {
                                form.Freeze(true);
                                // The matrix is reloaded from the table first so its rows line up
                                // with the data table before one is removed.
                                dataMatrix.LoadFromDataSourceEx(false);
                                // Matrix rows are 1-based while RowNo is 0-based: RowNo 2 removes
                                // matrix row 3.
                                dataMatrix.DeleteRow(MultipleTestResultsContextMenuInitializer.RowNo + 1);
                                // Flushing pushes the deletion back into the "Data" table so the
                                // renumbering below sees the shortened row set.
                                dataMatrix.FlushToDataSource();
                                int rowCount = rows.Count;
                                // Renumbers every remaining row 1..n: after deleting row 3 of 5,
                                // the four rows get RowNo 1, 2, 3, 4.
                                for (int i = 0; i < rowCount; i++)
                                {
                                    data.SetValue("RowNo", i, i + 1);
                                }
                                dataMatrix.LoadFromDataSourceEx(false);
                                // Runs over 1-based matrix rows from the deleted position to the
                                // new row count, since those rows moved up by one. With RowNo 2
                                // and 4 remaining rows, it touches rows 3 and 4.
                                for (int i = MultipleTestResultsContextMenuInitializer.RowNo + 1; i <= rows.Count; i++)
                                {
                                    MultipleTestResultsEventHandler.ColorRow(form, dataMatrix, matrixSettings, data, i);
                                    MultipleTestResultsEventHandler.SetStatistics(form, dataMatrix, data);
                                }
                            }
                        }
                        catch { }
                        finally
                        {
                            // Unfreezing sits in finally so the form redraws whether the user
                            // declined, the deletion finished or an exception was swallowed.
                            form.Freeze(false);
                            Memory.ReleaseComObject(matrixSettings);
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
                    // Reset in the outer finally so it runs even when RowNo was already -1 or the
                    // inner block threw.
                    MultipleTestResultsContextMenuInitializer.RowNo = -1;
                }
            }
        }
    }
}
