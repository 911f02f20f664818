/*
 * Handles the forecast form's menu commands. Before any of a fixed set of menu UIDs runs, it
 * cancels the command while the form's GenForm user data source holds a value. After a command, it
 * handles four cases: menu 1282 fills a new document with the current month, DeleteRow removes a
 * row, CopyRow duplicates a row, and Duplicate opens a copy of the forecast in a new form.
 * DeleteRow and CopyRow act on the data-table index that ForecastContextMenuInitializer writes
 * into the DeletedRow user data source when the user right-clicks.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]

    internal class ForecastContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Runs before the menu command, so calling SetBubbleEvent(false) here stops the command
        /// from executing.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only these six menu UIDs are guarded; every other command passes through untouched.
            if (menuEvent.MenuUID == "1288" || menuEvent.MenuUID == "1289" || menuEvent.MenuUID == "1290"
                || menuEvent.MenuUID == "1291" || menuEvent.MenuUID == "1282" || menuEvent.MenuUID == "1281")
            {
                var form = menuEvent.CurrentForm;
                var ds = form.DataSources;
                var uds = ds.UserDataSources;
                var ugds = uds.Item("GenForm");
                try
                {
                    // An empty GenForm value lets the command proceed; any non-empty value cancels
                    // it and shows the localized status-bar message.
                    if (!string.IsNullOrEmpty(ugds.ValueEx))
                    {
                        SetBubbleEvent(false);
                        StatusBarTools.DisplayMessage("DORBEFEN_YouCannotChangeRecordOrSwitchToAddFindModeWhileGenerateForecastFormIsOpened");

                    }
                }
                finally
                {
                    // The form is unfrozen and the COM wrappers are released even if reading the
                    // data source throws.
                    form.Freeze(false);
                    Memory.ReleaseComObject(ugds);
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(form);
                }

            }
        }

#pragma warning disable S3776 // Cognitive Complexity of methods should not be too high
#pragma warning disable S1541 // Methods and properties should not be too complex

        /// <summary>
        /// Each branch ends with a return, so at most one menu UID is handled per call. The outer
        /// finally releases the form in every case.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var form = menuEvent.CurrentForm;
            try
            {
                #region No Mode Menus

                // Builds a forecast document from the form, resets it to a month view covering the
                // current calendar month, and writes it back into the form.
                if (menuEvent.MenuUID == "1282")
                {
                    try
                    {
                        form.Freeze(true);

                        IForecast newForm = UdoFactoryClass.CreateDocument("", ObjectTypes.otForecast);
                        newForm.LoadFromForm(form);
                        var currentDate = DateTime.Today;
                        newForm.U_View = ViewType.vtDay;
                        // The view is assigned twice in a row. Only the second value, vtMonth, is
                        // the one left on the document.
                        newForm.U_View = ViewType.vtMonth;
                        // The range runs from day 1 to DaysInMonth of today's month. For a 30-day
                        // month that is day 1 to day 30.
                        newForm.U_StartDate = new DateTime(currentDate.Year, currentDate.Month, 1);
                        newForm.U_EndDate = new DateTime(currentDate.Year, currentDate.Month,
                         DateTime.DaysInMonth(currentDate.Year, currentDate.Month));

                        // Initialize must see the prepared document before LoadToForm writes it to
                        // the form. LoadData then fills the form from the data manager.
                        var dataManager = new ForecastDataManager("");
                        dataManager.Initialize(newForm);
                        newForm.LoadToForm(form);
                        dataManager.LoadData(form, true, true);
                        ForecastDataManager.ResetPercentage(form);
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                #endregion
                #region DeleteRow
                // Removes the data-table row whose index was stored in DeletedRow when the user
                // right-clicked.
                if (menuEvent.MenuUID == "DeleteRow")
                {
                    var ds = form.DataSources;
                    var dts = ds.DataTables;
                    var dt = dts.Item("Rows");
                    var dtRows = dt.Rows;
                    var uds = ds.UserDataSources;
                    var udsDeletedRow = uds.Item("DeletedRow");

                    var items = form.Items;
                    var iRowsMatrix = items.Item("RowsMtx");
                    var iSelectedCell = items.Item("FCodeTbx");
                    var rowMatrix = iRowsMatrix.Specific as Matrix;
                    try
                    {
                        // Focus moves to the FCodeTbx item before the matrix is flushed into the
                        // Rows data table.
                        iSelectedCell.Click();
                        form.Freeze(true);
                        rowMatrix.FlushToDataSource();
                        #region Delete Row


                        var strRowNumber = udsDeletedRow.ValueEx;
                        // Both an empty value and -1 mean no valid row was right-clicked, so
                        // nothing changes. The finally block still unfreezes the form and releases
                        // the objects.
                        if (string.IsNullOrEmpty(strRowNumber) || strRowNumber == "-1")
                            return;


                        // The stored value is a zero-based data-table index, not the one-based
                        // matrix row number.
                        var rowNumber = Convert.ToInt32(strRowNumber);
                        dtRows.Remove(rowNumber);

                        var count = dtRows.Count;
                        // Renumbers RowNo from 1, so the remaining rows stay consecutive. For
                        // example, deleting index 1 of 4 rows leaves RowNo 1, 2, 3.
                        for (var i = 0; i < count; i++)
                            dt.SetValue("RowNo", i, i + 1);

                        // Reloads the matrix from the edited data table so the grid shows the
                        // change.
                        rowMatrix.LoadFromDataSourceEx();
                        // A form in OK mode is switched to update mode so the edit counts as an
                        // unsaved change. Other modes are left as they are.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        #endregion

                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(rowMatrix);
                        Memory.ReleaseComObject(iSelectedCell);
                        Memory.ReleaseComObject(iRowsMatrix);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(udsDeletedRow);
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(dtRows);
                        Memory.ReleaseComObject(dt);
                        Memory.ReleaseComObject(dts);
                        Memory.ReleaseComObject(ds);
                    }
                }
                #endregion
                #region CopyRow
                // Copies the right-clicked row's values into the row that was last before a new
                // row is appended.
                if (menuEvent.MenuUID == "CopyRow")
                {
                    // These fields are copied first. Every other column of the Rows table is added
                    // to the list below, except RowNo.
                    var listOfFields = new System.Collections.Generic.List<string>()
                    {
                        "ItemCode",
                        "ItemName",
                        "ItemGroup",
                        "RevCode",
                        "RevName",
                        "BranchCode",
                        "WhsCode",
                        "SalesUoM"

                    };

                    var ds = form.DataSources;
                    var dts = ds.DataTables;
                    var dt = dts.Item("Rows");
                    var dtRows = dt.Rows;
                    var dcFields = dt.Columns;
                    var uds = ds.UserDataSources;
                    var udsDeletedRow = uds.Item("DeletedRow");


                    var items = form.Items;
                    var iRowsMatrix = items.Item("RowsMtx");

                    var rowMatrix = iRowsMatrix.Specific as Matrix;

                    try
                    {
                        form.Freeze(true);
                        rowMatrix.FlushToDataSource();
                        #region Get Row
                        var strRowNumber = udsDeletedRow.ValueEx;
                        if (string.IsNullOrEmpty(strRowNumber) || strRowNumber == "-1")
                            return;


                        var rowNumber = Convert.ToInt32(strRowNumber);
                        // Appends one row. toAdd then points at the row that was last before the
                        // append. With 4 rows (indexes 0 to 3), Add makes 5 and toAdd is 3.
                        _ = dtRows.Add(1);
                        var toAdd = dtRows.Count - 2;
                        var fieldCount = dcFields.Count;
                        for (var j = 0; j < fieldCount; j++)
                        {
                            var dcItem = dcFields.Item(j);
                            try
                            {
                                // Contains prevents duplicate field names. RowNo is skipped
                                // because it is renumbered after the copy.
                                if (!listOfFields.Contains(dcItem.Name))
                                    if (dcItem.Name != "RowNo")
                                        listOfFields.Add(dcItem.Name);
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dcItem);
                            }
                        }
                        // Reads each field from the source index and writes it into index toAdd,
                        // overwriting whatever that row held.
                        foreach (var field in listOfFields)
                        {
                            dt.SetValue(field, toAdd, dt.GetValue(field, rowNumber));
                        }

                        // Renumbers every row, including the newly appended one, from 1 upward.
                        var count = dtRows.Count;
                        for (var i = 0; i < count; i++)
                            dt.SetValue("RowNo", i, i + 1);


                        rowMatrix.LoadFromDataSourceEx();
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                        #endregion

                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(rowMatrix);
                        Memory.ReleaseComObject(iRowsMatrix);
                        Memory.ReleaseComObject(items);
                        Memory.ReleaseComObject(udsDeletedRow);
                        Memory.ReleaseComObject(uds);

                        Memory.ReleaseComObject(dcFields);
                        Memory.ReleaseComObject(dtRows);
                        Memory.ReleaseComObject(dt);
                        Memory.ReleaseComObject(dts);
                        Memory.ReleaseComObject(ds);
                    }
                }
                #endregion
                #region Duplicate Forecast

                // Opens a new forecast form in add mode and fills it with the header and rows of
                // the current form's document.
                if (menuEvent.MenuUID == "Duplicate")
                {
                    IForecast currentOriginal = UdoFactoryClass.CreateDocument("", ObjectTypes.otForecast);

                    currentOriginal.LoadFromForm(form);
                    // The original document is read from the current form before the new form is
                    // created. The two forms are handled by separate objects.
                    var newForm = FormDispatcher.Dispatch("DORBEFEN_Forecast").LoadForm();
                    try
                    {
                        newForm.Freeze(true);
                        newForm.Mode = BoFormMode.fm_ADD_MODE;
                        IForecast currentForm = UdoFactoryClass.CreateDocument("", ObjectTypes.otForecast);
                        currentForm.LoadFromForm(newForm);
                        // The code is cleared while the name, dates, owner and view are taken from
                        // the original.
                        currentForm.U_ForecastCode = "";
                        currentForm.U_ForecastName = currentOriginal.U_ForecastName;
                        currentForm.U_StartDate = currentOriginal.U_StartDate;
                        currentForm.U_EndDate = currentOriginal.U_EndDate;
                        // The view is set to vtMonth, then vtDay, then the original's value. Only
                        // the last assignment remains on the document.
                        currentForm.U_View = ViewType.vtMonth;
                        currentForm.U_View = ViewType.vtDay;
                        currentForm.U_View = currentOriginal.U_View;
                        currentForm.U_OwnerCode = currentOriginal.U_OwnerCode;

                        var currentOriginalRows = currentOriginal.Rows.Count;
                        // For each original row, the copy writes into its current last row and
                        // then calls Add. That leaves one extra row after the final copied row.
                        for (var i = 0; i < currentOriginalRows; i++)
                        {

                            currentForm.Rows.SetCurrentLine(currentForm.Rows.Count - 1);
                            currentOriginal.Rows.SetCurrentLine(i);
                            currentForm.Rows.U_ItemCode = currentOriginal.Rows.U_ItemCode;
                            currentForm.Rows.U_RevCode = currentOriginal.Rows.U_RevCode;
                            currentForm.Rows.U_BranchCode = currentOriginal.Rows.U_BranchCode;
                            currentForm.Rows.U_WhsCode = currentOriginal.Rows.U_WhsCode;
                            currentForm.Rows.U_Date = currentOriginal.Rows.U_Date;
                            currentForm.Rows.U_Quantity = currentOriginal.Rows.U_Quantity;

                            currentForm.Rows.Add();
                        }
                        var dataManager = new ForecastDataManager("");

                        // The data manager is prepared from the filled document, and its range and
                        // view are updated before the document is loaded into the new form.
                        dataManager.Initialize(currentForm);
                        dataManager.UpdateRangeAndView(currentForm);
                        currentForm.LoadToForm(newForm);

                        // Duplicate receives both the source form and the new form, and then the
                        // percentage values on the new form are reset.
                        dataManager.Duplicate(form, newForm);
                        ForecastDataManager.ResetPercentage(newForm);
                        return;
                    }
                    finally
                    {
                        // Only the new form is released here. The source form is released by the
                        // outer finally.
                        newForm.Freeze(false);
                        Memory.ReleaseComObject(newForm);
                    }


                }
                #endregion
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }


    }
}
