/*
 * Handles the delete-row context menu entry on the multiple test results form. After the user
 * confirms, it removes the matrix row picked on right-click, renumbers the "Data" table and
 * recolors the rows that moved. The row index comes from
 * MultipleTestResultsContextMenuInitializer.RowNo, which the right-click handler sets and this
 * handler resets to -1 after every attempt.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    class MultipleTestResultsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                // RowNo is -1 unless the last right-click landed on a deletable matrix row, so a
                // stale or rejected click does nothing here.
                if (menuEvent.MenuUID == "MTR_DelRow"
                    && MultipleTestResultsContextMenuInitializer.RowNo >= 0)
                {
                    try
                    {
                        var form = menuEvent.CurrentForm;
                        var dataSources = form.DataSources;
                        var dataTables = dataSources.DataTables;
                        var data = dataTables.Item("Data");
                        var rows = data.Rows;
                        var items = form.Items;
                        var dataMatrixItem = items.Item("DataMtx");
                        var dataMatrix = dataMatrixItem.Specific as SAPbouiCOM.Matrix;
                        var commonSettings = dataMatrix.CommonSetting;
                        try
                        {
                            // Button 1 is Yes; any other answer skips the deletion but still runs
                            // the finally blocks.
                            if (Core.Connection.ConnectionHolder.Application.MessageBox(Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MultipleTestResults_DoYouWantToDeleteThisRow"), 2,
                                                       Core.Translations.Translation.GetTranslatedMessage("Yes"),
                                                       Core.Translations.Translation.GetTranslatedMessage("No"), "") == 1)
                            {
                                form.Freeze(true);
                                // Loading first makes the matrix match the data table before a row
                                // is removed from it.
                                dataMatrix.LoadFromDataSourceEx(false);
                                // RowNo is a zero-based data table index while matrix rows start
                                // at 1, so RowNo 2 deletes matrix row 3.
                                dataMatrix.DeleteRow(MultipleTestResultsContextMenuInitializer.RowNo+1);
                                // Flushing writes the shortened matrix back into the data table,
                                // so rows.Count below already excludes the deleted row.
                                dataMatrix.FlushToDataSource();
                                var rowsCount = rows.Count;
                                // Renumbers the RowNo column from 1 without gaps; after deleting
                                // the second of four rows, the remaining three get 1, 2 and 3.
                                for (int i = 0; i < rowsCount; i++)
                                {
                                    data.SetValue("RowNo", i, i + 1);
                                }
                                dataMatrix.LoadFromDataSourceEx(false);
                                // Only rows at or after the deleted position shifted, so
                                // recoloring starts there; with RowNo 1 and three rows left, it
                                // covers positions 2 and 3.
                                for (int i = MultipleTestResultsContextMenuInitializer.RowNo+1; i <= rows.Count; i++)
                                {
                                    MultipleTestResultsEventHandler.ColorRow(form, dataMatrix, commonSettings, data, i);
                                    MultipleTestResultsEventHandler.SetStatistics(form, dataMatrix, data);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Core.Connection.ConnectionHolder.Application.MessageBox(ex.Message, 1, "OK", "", "");
                        }
                        finally
                        {
                            // Always unfreezes and releases every COM object, including when the
                            // user answers No or an exception is reported.
                            form.Freeze(false);
                            Core.DI.Tools.Memory.ReleaseComObject(commonSettings);
                            Core.DI.Tools.Memory.ReleaseComObject(dataMatrix);
                            Core.DI.Tools.Memory.ReleaseComObject(dataMatrixItem);
                            Core.DI.Tools.Memory.ReleaseComObject(items);
                            Core.DI.Tools.Memory.ReleaseComObject(rows);
                            Core.DI.Tools.Memory.ReleaseComObject(data);
                            Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                    }
                    finally
                    {
                        // Resetting in finally keeps a declined or failed deletion from reusing
                        // the old row on a later menu click.
                        MultipleTestResultsContextMenuInitializer.RowNo = -1;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
