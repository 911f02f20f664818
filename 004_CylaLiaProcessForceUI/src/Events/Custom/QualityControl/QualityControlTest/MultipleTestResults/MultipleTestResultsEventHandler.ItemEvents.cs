/*
 * Handles item events for forms of type "DORBEFEN_QCTMulTsRs", whose matrix "DataMtx" is bound to
 * the data table "Data". Clicking item "1" collects statistics from the matrix, asks the manager
 * instance stored under the form UID which data to transfer, saves that data and closes the form.
 * Closing the form removes the instance. Edits in the Time column are rebuilt from their digits as
 * an HH:mm time. Edits in the Value column recolor the row and refresh the statistics. Link arrows
 * in RefCode and InsCode open master data forms, and every COM object taken from the form is
 * released in finally blocks.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.MultipleTestResults;
using SAPbouiCOM;
using System;
using System.Text.RegularExpressions;
using QualityControlTools = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    internal partial class MultipleTestResultsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Only item "1" does any work here; clicks on other items only release the form.
                if (itemEvent.ItemUID == "1")
                {
                    String dataToTransfer = "";
                    Items items = form.Items;
                    Item item = items.Item("DataMtx");
                    Matrix mtx = item.Specific as Matrix;
                    DataSource dataSource = form.DataSources;
                    DataTables dataTables = dataSource.DataTables;
                    DataTable dataTable = dataTables.Item("Data");
                    try
                    {
                        // The manager instance must already be registered under this form UID. If
                        // DetermineDataToTransfer throws, the finally below still releases the COM
                        // objects and the exception propagates, so SaveData and Close are never
                        // reached.
                        dataToTransfer = MultipleTestResultsManager.Instances[FormUID].DetermineDataToTransfer(form, GetStatistics(form, mtx, dataTable));
                    }
                    finally
                    {
                        // Releases the wrappers in reverse order of acquisition, before SaveData
                        // runs, because SaveData needs only the form and the string.
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(mtx);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }

                    // Data is saved before Close, since closing leads to OnFormCloseAfter, which
                    // removes this manager instance.
                    MultipleTestResultsManager.Instances[FormUID].SaveData(form, dataToTransfer);
                    form.Close();
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The ContainsKey guard makes this a no-op for forms that never had a manager
            // instance.
            if (MultipleTestResultsManager.Instances.ContainsKey(FormUID))
            {
                MultipleTestResultsManager.Instances.Remove(FormUID);
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "DataMtx")
                {
                    if (itemEvent.ColUID == "RefCode")
                    {
                        // Matrix rows are 1-based and data table rows 0-based, so clicking matrix
                        // row 3 reads data table row 2.
                        String currentREF = GetDataTableValue(form, "RefCode", itemEvent.Row - 1);
                        String code = QualityControlTools.GetWordTableCode("", currentREF);

                        // An empty or null code means no matching table entry was found, so no
                        // form is opened.
                        if (!String.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", code, ObjectTypes.WordTable, false);
                        }
                    }
                    else if (itemEvent.ColUID == "InsCode")
                    {
                        String currentInspector = GetDataTableValue(form, "InsCode", itemEvent.Row - 1);
                        String code = QualityControlTools.GetInspectorTableCode("", currentInspector);

                        if (!String.IsNullOrEmpty(code))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_46", code, ObjectTypes.InspectorTable, false);
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
                // Bubbling is cancelled for every link press on this form, including other columns
                // and the exception path, so the default link action never runs here.
                this.SetBubbleEvent(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged
                && itemEvent.ItemUID == "DataMtx"
                && itemEvent.ColUID == "Time")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Data");
                Items items = form.Items;
                Item item = items.Item("DataMtx");
                Matrix matrix = item.Specific as Matrix;
                try
                {
                    form.Freeze(true);

                    // Writes pending matrix edits into the data table first. Otherwise reloading
                    // the matrix from the table below would discard them.
                    matrix.FlushToDataSource();

                    int minutes = 0;

                    String value = (matrix.GetCellSpecific(itemEvent.ColUID, itemEvent.Row) as EditText).Value;

                    if (!String.IsNullOrEmpty(value))
                    {
                        // Strips everything except digits, so "1:30" becomes 130 and "abc" becomes
                        // "" and then 0. A digit string too large for Int32 throws an
                        // OverflowException, which the empty catch swallows, leaving the cell as
                        // typed.
                        String reg = Regex.Replace(value, @"[^\d]", "");
                        minutes = Convert.ToInt32(String.IsNullOrEmpty(reg) ? "0" : reg);
                    }

                    // The digit value is passed to GetTime as minutes, and the resulting time is
                    // stored as 24-hour "HH:mm" text in the data table row matching the matrix
                    // row.
                    DateTime dateTime = MultipleTestResultsManager.GetTime(minutes);

                    dataTable.SetValue("Time", itemEvent.Row - 1, dateTime.ToString("HH:mm"));

                    // Reloads the matrix from the data table so the cell shows the normalized
                    // time.
                    matrix.LoadFromDataSourceEx(false);
                }
                catch { }
                finally
                {
                    // Unfreezing sits in finally so the form is never left frozen, even when
                    // errors are swallowed.
                    form.Freeze(false);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
                // Returns so a Time edit goes no further through this method.
                return;
            }

            if (itemEvent.ItemChanged
                && itemEvent.ItemUID == "DataMtx"
                && itemEvent.ColUID == "Value")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSource = form.DataSources;
                DataTables dataTables = dataSource.DataTables;
                DataTable dataTable = dataTables.Item("Data");
                Items items = form.Items;
                Item item = items.Item("DataMtx");
                Matrix matrix = item.Specific as Matrix;
                // CommonSetting is acquired for ColorRow and released in the finally block along
                // with the other COM objects.
                CommonSetting commonSetting = matrix.CommonSetting;
                try
                {
                    form.Freeze(true);

                    // Any exception from coloring or statistics is swallowed by the empty catch,
                    // and the form is still unfrozen.
                    ColorRow(form, matrix, commonSetting, dataTable, itemEvent);
                    SetStatistics(form, matrix, dataTable);
                }
                catch { }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(commonSetting);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms with this type string are dispatched to the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_QCTMulTsRs";
        }
    }
}
