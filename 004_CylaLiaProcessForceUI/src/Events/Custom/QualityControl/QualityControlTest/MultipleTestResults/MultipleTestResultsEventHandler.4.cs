/*
 * Handles validation events on the "DataMtx" matrix of the form type "DORBEFEN_QCTMulTsRs". A
 * changed Time cell is reduced to its digits, read as minutes, turned into a time by
 * MultipleTestResultsManager.GetTime, and written back as HH:mm through the "Data" data table. A
 * changed Value cell triggers ColorRow and then SetStatistics. Each branch freezes the form while
 * it works, then unfreezes it and releases the COM objects it took.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Forms;
using CylaLia.Core.DI.Database.Recordset.MtxDataTable;
using CylaLia.Core.Callbacks;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Time")
                {
                    var form = itemEvent.CurrentForm;
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var datatable = dataTables.Item("Data");
                    var items = form.Items;
                    var item = items.Item("DataMtx");
                    var matrix = item.Specific as Matrix;
                    try
                    {
                        form.Freeze(true);
                        // Flushing first puts every pending matrix edit into the data table, so
                        // the later LoadFromDataSourceEx reload does not overwrite those edits
                        // with older table values.
                        matrix.FlushToDataSource();
                        var value = (matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;
                        int minute = 0;
                        if (!string.IsNullOrEmpty(value))
                        {
                            // Only digits are kept, so "1:30" gives "130" and 130 minutes, while
                            // "ab" gives an empty string and 0. A digit string too large for Int32
                            // throws, and the empty catch leaves the cell as typed.
                            var ap = System.Text.RegularExpressions.Regex.Replace(value, @"[^\d]", "");
                            minute = System.Convert.ToInt32(string.IsNullOrEmpty(ap) ? "0" : ap);
                        }
                        var time = Tools.MultipleTestResults.MultipleTestResultsManager.GetTime(minute);
                        // Matrix rows start at 1 and data table rows at 0, hence Row - 1.
                        datatable.SetValue("Time", itemEvent.Row - 1, time.ToString("HH:mm"));
                        // Reloading the matrix from the table shows the reformatted time in the
                        // cell.
                        matrix.LoadFromDataSourceEx(false);
                    }
                    catch { }
                    finally
                    {
                        // Runs even after the empty catch above, so the form is always unfrozen
                        // and each COM reference released, roughly in reverse order of
                        // acquisition.
                        form.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datatable);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
                // Both branches test ColUID, so at most one of them runs for a given event.
                if (itemEvent.ItemChanged && itemEvent.ItemUID == "DataMtx" && itemEvent.ColUID == "Value")
                {
                    var form = itemEvent.CurrentForm;
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var datatable = dataTables.Item("Data");
                    var items = form.Items;
                    var item = items.Item("DataMtx");
                    var matrix = item.Specific as Matrix;
                    // The matrix's CommonSetting is passed to ColorRow, and it is released first
                    // in the finally block.
                    var settings = matrix.CommonSetting;
                    try
                    {
                        form.Freeze(true);
                        this.ColorRow(form, matrix, settings, datatable, itemEvent);
                        // Rows are colored before the statistics are recomputed from the same data
                        // table.
                        SetStatistics(form, matrix, datatable);
                    }
                    catch { }
                    finally
                    {
                        form.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(settings);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datatable);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    }
                }
            }
            catch { throw; }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch { throw; }
        }
        /// <summary>
        /// Only events whose form type matches the attribute's form type reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_QCTMulTsRs";
        }

    }
}
