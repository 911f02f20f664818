/*
 * Handles context-menu and menu clicks on the DORBEFEN_Forecast form. Before a listed menu action
 * runs, it can cancel the action while the GenForm user data source holds a value. After a menu
 * action, it can reset the forecast to the current month, delete, copy or duplicate rows, or open
 * a map form for the saved forecast. Each branch reads data through SAP Business One UI COM
 * objects, freezes the form during bulk changes, and releases the COM objects it obtained in
 * finally blocks. The private query helper turns a forecast code into its DocEntry for the map
 * form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;
using CylaLia.ProcessForce.Diagnostics;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.Reflection;

[assembly: ExtremeLogger(typeof(CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts.ForecastContextMenuEventHandler))]
namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// The attribute names the same form type that the Duplicate branch loads as the target form.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the menu action. For the six listed menu IDs, it checks whether the GenForm
        /// user data source is non-empty. If it is, it cancels the action through
        /// SetBubbleEvent(false) and shows a status bar message. Other menu IDs pass through
        /// untouched.
        /// </summary>
        [Extreme, ProcessForceException]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" || menuEvent.MenuUID == "1290" || menuEvent.MenuUID == "1291"
                    || menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
                {
                    var form = menuEvent.CurrentForm;
                    var dataSource = form.DataSources;
                    var userDataSources = dataSource.UserDataSources;
                    var formDataSource = userDataSources.Item("GenForm");
                    // The inner finally runs whether or not the action is cancelled. It unfreezes
                    // the form and releases the data source objects in reverse order of
                    // acquisition, ending with the form itself.
                    try
                    {
                        if (!string.IsNullOrEmpty(formDataSource.ValueEx))
                        {
                            this.SetBubbleEvent(false);
                            StatusBarTools.DisplayMessage("DORBEFEN_YouCannotChangeRecordOrSwitchToAddFindModeWhileGenerateForecastFormIsOpened");
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(formDataSource);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs after the menu action and dispatches on MenuUID to independent branches. The outer
        /// finally releases the form for every branch, including the early returns inside DeleteRow
        /// and CopyRow.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                // Menu "1282" rebuilds the forecast from the form with a month view covering the
                // current calendar month. For a 30-day month, that gives day 1 to day 30. The data
                // manager then reloads the grid data and resets the percentages.
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);
                        IForecast forecastBean = UdoFactoryClass.CreateDocument("");
                        (forecastBean as UIUDOBean).LoadFromForm(form);
                        var date = DateTime.Today;
                        forecastBean.U_View = ViewType.Week;
                        forecastBean.U_View = ViewType.Month;
                        forecastBean.U_StartDate = new DateTime(date.Year, date.Month, 1);
                        // DaysInMonth supplies the last day, so the range also handles 28-, 29-
                        // and 31-day months.
                        forecastBean.U_EndDate = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));
                        ForecastDataManager dataManager = new ForecastDataManager();
                        dataManager.Initialize(forecastBean);
                        (forecastBean as UIUDOBean).LoadToForm(form);
                        dataManager.LoadData(form, true, true);
                        ForecastDataManager.ResetPercentage(form);
                    }
                    finally { form.Freeze(false); }
                }
                // DeleteRow removes the Rows data table row whose index is stored in the
                // DeletedRow user data source. It then renumbers RowNo and reloads the matrix.
                if (menuEvent.MenuUID == "DeleteRow")
                {
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var dataTable = dataTables.Item("Rows");
                    var dataRows = dataTable.Rows;
                    IUserDataSources userDataSources = dataSource.UserDataSources;

                    var rowsForDelete = userDataSources.Item("DeletedRow");
                    Items items = form.Items;
                    var matrixItem = items.Item("RowsMtx");
                    var fCodeTab = items.Item("FCodeTbx");
                    var matrix = matrixItem.Specific as Matrix;
                    try
                    {
                        // Clicking FCodeTbx moves focus to that item before the form is frozen and
                        // the matrix is flushed.
                        fCodeTab.Click();
                        form.Freeze(true);

                        // Flushing first copies any pending matrix edits into the data table, so
                        // they survive the reload from the data source below.
                        matrix.FlushToDataSource();

                        var strIDs = rowsForDelete.ValueEx;
                        // An empty value or "-1" means no row is selected. The return still runs
                        // the finally block, so the form is unfrozen and the objects are released.
                        if (string.IsNullOrEmpty(strIDs) || strIDs == "-1")
                            return;
                        var rowIndex = Convert.ToInt32(strIDs);
                        dataRows.Remove(rowIndex);

                        var count = dataRows.Count;
                        // RowNo is renumbered 1-based over the remaining rows. With rows 1..5 and
                        // the row at index 2 removed, the four left become 1..4.
                        for (int i = 0; i < count; i++)
                            dataTable.SetValue("RowNo", i, i + 1);
                        matrix.LoadFromDataSourceEx(false);
                        // Switching from OK mode to update mode marks the form as changed, so the
                        // edit can be saved.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(fCodeTab);
                        Memory.ReleaseComObject(matrixItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(rowsForDelete);
                        Memory.ReleaseComObject(userDataSources);

                        Memory.ReleaseComObject(dataRows);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                // CopyRow appends a row to the Rows data table and copies values into it from the
                // row indexed by DeletedRow. It then renumbers RowNo and reloads the matrix.
                if (menuEvent.MenuUID == "CopyRow")
                {
                    // The starting list is extended below with every other column name. Duplicates
                    // and RowNo are skipped, so RowNo is never copied.
                    var columnfilter = new List<string>() { "ItemCode", "ItemName", "ItemGroup", "RevCode", "RevName", "BranchCode", "WhsCode", "SalesUoM" };
                    var dataSource = form.DataSources;
                    var dataTables = dataSource.DataTables;
                    var dataTable = dataTables.Item("Rows");
                    var dataRows = dataTable.Rows;
                    var dataColumns = dataTable.Columns;

                    IUserDataSources userDataSources = dataSource.UserDataSources;
                    var rowsForDelete = userDataSources.Item("DeletedRow");
                    Items items = form.Items;
                    var matrixItem = items.Item("RowsMtx");
                    var matrix = matrixItem.Specific as Matrix;
                    try
                    {
                        form.Freeze(true);

                        matrix.FlushToDataSource();

                        var strIDs = rowsForDelete.ValueEx;
                        if (string.IsNullOrEmpty(strIDs) || strIDs == "-1")
                            return;
                        var rowIndex = Convert.ToInt32(strIDs);

                        dataRows.Add();
                        // The target is the second-to-last row after Add. With 5 rows before Add
                        // there are 6 after, and values are written to index 4.
                        var lastIndex = dataRows.Count - 2;

                        var count = dataColumns.Count;
                        for (int i = 0; i < count; i++)
                        {
                            var dataColumn = dataColumns.Item(i);
                            try
                            {
                                if (!columnfilter.Contains(dataColumn.Name) && dataColumn.Name != "RowNo")
                                    columnfilter.Add(dataColumn.Name);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataColumn);
                            }
                        }
                        // Each listed column is copied from the source row index to the target
                        // index.
                        foreach (var col in columnfilter)
                        {
                            dataTable.SetValue(col, lastIndex, dataTable.GetValue(col, rowIndex));
                        }

                        // The count is read again after Add, so the new row is included in the
                        // renumbering.
                        var rowCount = dataRows.Count;
                        for (int i = 0; i < rowCount; i++)
                            dataTable.SetValue("RowNo", i, i + 1);
                        matrix.LoadFromDataSourceEx(false);
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(matrixItem);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(rowsForDelete);
                        Memory.ReleaseComObject(userDataSources);

                        Memory.ReleaseComObject(dataColumns);
                        Memory.ReleaseComObject(dataRows);
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                // Duplicate reads the current form into a bean and opens a new DORBEFEN_Forecast
                // form in add mode. It then builds a second bean from the new form and copies the
                // header and row values into it, clearing the forecast code.
                if (menuEvent.MenuUID == "Duplicate")
                {
                    IForecast cloneForecastBean = UdoFactoryClass.CreateDocument("");
                    (cloneForecastBean as UIUDOBean).LoadFromForm(form);
                    Form cloneForm = FormDispatcher.Dispatch("DORBEFEN_Forecast").LoadForm();
                    try
                    {
                        cloneForm.Freeze(true);
                        cloneForm.Mode = BoFormMode.fm_ADD_MODE;
                        IForecast forecastBean = UdoFactoryClass.CreateDocument("");
                        (forecastBean as UIUDOBean).LoadFromForm(cloneForm);
                        forecastBean.U_ForecastCode = "";
                        forecastBean.U_ForecastName = cloneForecastBean.U_ForecastName;
                        forecastBean.U_StartDate = cloneForecastBean.U_StartDate;
                        forecastBean.U_EndDate = cloneForecastBean.U_EndDate;
                        forecastBean.U_View = ViewType.Month;
                        // The view is switched through month and week before the source's view is
                        // applied.
                        forecastBean.U_View = ViewType.Week; // Force range change
                        forecastBean.U_View = cloneForecastBean.U_View;
                        forecastBean.U_OwnerCode = cloneForecastBean.U_OwnerCode;
                        // Each pass fills the current last line of the target with source row i,
                        // then calls Add to append a fresh line for the next pass.
                        for (int i = 0, ic = cloneForecastBean.Rows.Count; i < ic; i++)
                        {
                            forecastBean.Rows.SetCurrentLine(forecastBean.Rows.Count - 1);
                            cloneForecastBean.Rows.SetCurrentLine(i);
                            forecastBean.Rows.U_ItemCode = cloneForecastBean.Rows.U_ItemCode;
                            forecastBean.Rows.U_RevCode = cloneForecastBean.Rows.U_RevCode;
                            forecastBean.Rows.U_BranchCode = cloneForecastBean.Rows.U_BranchCode;
                            forecastBean.Rows.U_WhsCode = cloneForecastBean.Rows.U_WhsCode;
                            forecastBean.Rows.U_Date = cloneForecastBean.Rows.U_Date;
                            forecastBean.Rows.U_Quantity = cloneForecastBean.Rows.U_Quantity;
                            forecastBean.Rows.Add();
                        }
                        ForecastDataManager dataManager = new ForecastDataManager();
                        dataManager.Initialize(forecastBean);
                        // The range and view are updated before the bean is loaded into the new
                        // form. Duplicate then copies data from the source form into the new form.
                        dataManager.UpdateRangeAndView(forecastBean);
                        (forecastBean as UIUDOBean).LoadToForm(cloneForm);
                        dataManager.Duplicate(form, cloneForm);
                        ForecastDataManager.ResetPercentage(cloneForm);
                    }
                    finally
                    {
                        cloneForm.Freeze(false);
                        Memory.ReleaseComObject(cloneForm);
                    }
                }
                // Opens the DORBEFEN_PPF_MAP plugin form for the forecast shown in FCodeTbx.
                // Nothing opens when the code is empty or the lookup does not return a positive
                // DocEntry.
                if (menuEvent.MenuUID == "shwMRLM") {

                    var items = form.Items;
                    var item = items.Item("FCodeTbx");
                    var fCodeTbx = item.Specific as EditText;
                    try
                    {
                        
                        if (!String.IsNullOrEmpty(fCodeTbx.Value))
                        {
                            int docEntry = GetDocEntryForecast(fCodeTbx.Value);
                            if (docEntry > 0)
                            {
                                FormOpener.OpenAppEnginePluginForm("DORBEFEN_PPF_MAP", new Dictionary<string, string> {
                                        { "recCode", string.Empty },
                                         { "scenarioCode", string.Empty },
                                    { "docType", "198" },
                                    { "docKey",  docEntry.ToString()},
                                    { "docLineNum", "-1" },
                                    { "includeUnrealizedRecommendations", "false" },
                                    { "runId", string.Empty }
                                    });
                            }
                        }
                    }
                    finally
                    {                 
                        Memory.ReleaseComObject(new object[] { fCodeTbx, item, items });
                    }
                  
                }
            } 
            catch(Exception e)
            {
                throw;
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        private int GetDocEntryForecast(string forecastCode)
        {
            try
            {
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OMFC";
                qm.SetSimpleResultFields("DocEntry");
                qm.SetSimpleWhereFields("U_ForecastCode");
                // The using block disposes the result before returning, on both the empty and the
                // found path.
                using (var r = qm.ExecuteSimpleParameters(string.Empty, forecastCode))
                {
                    if (r.RecordCount == 0)
                        return -1;
                    return r.Fields.Item("DocEntry").Value;
                }

            }
            catch
            {
                return -1;
            }
        }
    }
}
