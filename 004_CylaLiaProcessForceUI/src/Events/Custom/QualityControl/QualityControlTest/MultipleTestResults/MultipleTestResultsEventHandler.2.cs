/*
 * Reacts after the user picks a value from a choose-from-list on the multiple-test-results form.
 * Depending on which list fired, it writes the chosen reference code and name, or the inspector
 * code, into the matching row of the "Data" table. It then fills a blank date, time or inspector
 * with defaults, appends a new line, reloads the matrix from the table, recolors rows and
 * refreshes statistics. The form stays frozen throughout the update, and each COM object it
 * obtained is released when the handler exits.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Windows.Matrix;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Quality;
using CylaLia.ProcessForce.UI.Commands.GridDetail.Modes;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            // Every COM wrapper is fetched before the try so that the finally block can release
            // each one.
            var form=itemEvent.CurrentForm;
            var formDataSources = form.DataSources;
            var userDataSource = formDataSources.UserDataSources;
            var userDataSourceRefCode = userDataSource.Item("RefCode");
            var dataTables = formDataSources.DataTables;
            var dataDataTable = dataTables.Item("Data");
            var dataTableRows = dataDataTable.Rows;
            var formItems = form.Items;
            var dataMatrixItem = formItems.Item("DataMtx");
            var dataMatrix=dataMatrixItem.Specific as SAPbouiCOM.Matrix;
            var commonSettings=dataMatrix.CommonSetting;
            var chooseFromListEvent=itemEvent.CFL_Event;
            var selectedObjects = chooseFromListEvent.SelectedObjects;
            try {
                // Freezing suppresses redraws while the table and matrix change; the finally block
                // unfreezes even on the early return.
                form.Freeze(true);
                // A row is enabled only when the header reference code is filled; this flag is
                // passed on to AddNewLine.
                var rowEnabled = !String.IsNullOrEmpty(userDataSourceRefCode.ValueEx);
                if (selectedObjects != null)
                {
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_ReferenceCode")
                    {
                        // Only the first selected object, index 0, is read.
                        var itemCode = selectedObjects.GetValue("U_WordCode", 0).ToString();
                        var itemName = selectedObjects.GetValue("U_WordName", 0).ToString();
                        if (String.IsNullOrEmpty(itemCode))
                        {
                            // Nothing is written when the chosen code is empty; the finally block
                            // still runs.
                            return;
                        }
                        // Copies the user's unsaved matrix edits into the table first, so the
                        // reload below does not discard them.
                        dataMatrix.FlushToDataSource();
                        // itemEvent.Row is the 1-based matrix row and table rows are 0-based, so
                        // matrix row 3 writes table row 2.
                        dataDataTable.SetValue("RefCode", itemEvent.Row - 1, itemCode);
                        dataDataTable.SetValue("RefName", itemEvent.Row - 1, itemName);
                        var date = dataDataTable.GetValue("Date", itemEvent.Row - 1);
                        // A date counts as blank when it is null, MinValue, MaxValue or the OLE
                        // Automation zero date 1899-12-30. A blank date gets the company date in
                        // yyyyMMdd form.
                        if (date == null || date == DateTime.MinValue || date == DateTime.MaxValue || date.ToString().Substring(0, 10) == "1899-12-30") dataDataTable.SetValue("Date", itemEvent.Row - 1, Core.Connection.ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd"));
                        var timeStr = dataDataTable.GetValue("Time", itemEvent.Row - 1);
                        if (String.IsNullOrEmpty(timeStr)) dataDataTable.SetValue("Time", itemEvent.Row - 1, Core.Connection.ConnectionHolder.GetCompanyDateTime().ToString("HH:mm"));
                        var insCode = dataDataTable.GetValue("InsCode", itemEvent.Row - 1);
                        // An empty inspector falls back to the form-level InsCode user data
                        // source.
                        if (String.IsNullOrEmpty(insCode)) dataDataTable.SetValue("InsCode", itemEvent.Row - 1, GetUserDataSourceValue(form, "InsCode"));
                        // The new line is added to the table before reloading, so it appears in
                        // the matrix.
                        this.AddNewLine(dataDataTable, dataMatrix, rowEnabled);
                        dataMatrix.LoadFromDataSourceEx(false);
                        if (!String.IsNullOrWhiteSpace(dataDataTable.GetValue("InsCode", itemEvent.Row - 1)))
                        {
                            // Recolors the edited row, then the row at the table's current row
                            // count. Both calls are skipped when no inspector is set.
                            this.ColorRow(form, dataMatrix, commonSettings, dataDataTable, itemEvent);
                            ColorRow(form, dataMatrix, commonSettings, dataDataTable, dataTableRows.Count);
                        }
                        SetStatistics(form, dataMatrix, dataDataTable);
                    }
                    // This is a separate check rather than an else, but the two list IDs differ,
                    // so at most one branch runs per event.
                    if (chooseFromListEvent.ChooseFromListUID == "CFL_InspectorCode")
                    {
                        var insCode = selectedObjects.GetValue("U_InsCode", 0).ToString();
                        if (!String.IsNullOrEmpty(insCode))
                        {
                            dataMatrix.FlushToDataSource();
                            dataDataTable.SetValue("InsCode", itemEvent.Row - 1, insCode);
                            var date = dataDataTable.GetValue("Date", itemEvent.Row - 1);
                            if (date == null || date == DateTime.MinValue || date == DateTime.MaxValue || date.ToString().Substring(0, 10) == "1899-12-30") dataDataTable.SetValue("Date", itemEvent.Row - 1, Core.Connection.ConnectionHolder.GetCompanyDate().ToString("yyyyMMdd"));
                            if (String.IsNullOrEmpty((string)dataDataTable.GetValue("Time", itemEvent.Row - 1))) dataDataTable.SetValue("Time", itemEvent.Row - 1, Core.Connection.ConnectionHolder.GetCompanyDateTime().ToString("HH:mm"));
                            this.AddNewLine(dataDataTable, dataMatrix, rowEnabled);
                            dataMatrix.LoadFromDataSourceEx(false);
                            // No inspector check is needed here, because InsCode was just set to a
                            // non-empty value.
                            this.ColorRow(form, dataMatrix, commonSettings, dataDataTable, itemEvent);
                            ColorRow(form, dataMatrix, commonSettings, dataDataTable, dataTableRows.Count);
                            SetStatistics(form, dataMatrix, dataDataTable);
                        }
                    }
                }
            }
            finally
            {
                form.Freeze(false);
                // Releases run from the most derived object back to the form, so each one is freed
                // before the object it came from.
                Memory.ReleaseComObject(selectedObjects);
                Memory.ReleaseComObject(chooseFromListEvent);
                Memory.ReleaseComObject(commonSettings);
                Memory.ReleaseComObject(dataMatrix);
                Memory.ReleaseComObject(dataMatrixItem);
                Memory.ReleaseComObject(formItems);
                Memory.ReleaseComObject(dataTableRows);
                Memory.ReleaseComObject(dataDataTable);
                Memory.ReleaseComObject(dataTables);
                Memory.ReleaseComObject(userDataSourceRefCode);
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(formDataSources);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
