/*
 * Handles UI item events for the forecast form type. It keeps the form's date range aligned to the
 * chosen view, rebuilds the forecast grid, scales row values by a percentage, and fills matrix
 * rows from choose-from-list picks and from a separate data selector form. Most handlers follow
 * one path: read the form into an IForecast document, adjust its fields, pass it to a new
 * ForecastDataManager through Initialize and UpdateRangeAndView, then write back with LoadToForm
 * plus LoadData or a row-value change. Row edits go through the "Rows" data table behind the
 * "RowsMtx" matrix, which is flushed from the matrix before reads and reloaded into it after
 * writes. Two static fields carry state from OnChooseFromListBefore to OnDataSelectionAfter, and
 * most COM objects are released in finally blocks.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Menus;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.Forecast;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;


namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    [EnableEvent("DORBEFEN_Forecast")]
    partial class ForecastEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Zero-based row of the "Rows" data table that the data selector result goes into; -1
        /// means no selection is pending. It is static, so one value is shared by every forecast
        /// form, and OnDataSelectionAfter resets it once it has handled a result.
        /// </summary>
        static int DataSelectorRowNo = -1;
        /// <summary>
        /// Kind of pending data selection, "Revision" or "Branch", set together with
        /// DataSelectorRowNo; OnDataSelectionAfter uses it to pick which columns of the result to
        /// read, and does nothing while it is empty.
        /// </summary>
        static string DataSelectorType = "";

        /// <summary>
        /// Registers the item UIDs whose validate events OnValidateAfter reacts to: the code, both
        /// date fields, the view combo and the rows matrix.
        /// </summary>
        public ForecastEventHandler()
        {
            _validateItems = new System.Collections.Generic.List<string>(1);
            _validateItems.Add("CodeTbx");
            _validateItems.Add("SDateTbx");
            _validateItems.Add("EDateTbx");
            _validateItems.Add("ViewCmb");
            _validateItems.Add("RowsMtx");
        }

        /// <summary>
        /// Before a click, handles three items: the plus and minus pictures, which change the
        /// percentage and rescale the rows, and the create button, which opens a generate-forecasts
        /// form tied to this one. Any other item passes through with only the form reference
        /// released.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "PlusPic")
                {
                    // Freezing stops the form redrawing while the percentage and every row value
                    // change; the inner finally unfreezes it even on the early return below.
                    form.Freeze(true);

                    try
                    {
                        // The percentage on the form must change before the forecast is read and
                        // before GetPercentage is called below, so that the rows are scaled with
                        // the new value.
                        ForecastDataManager.IncreasePercentage(form);

                        // A fresh document is built from the current form contents, so that the
                        // manager sees the dates and view the user has on screen, unsaved edits
                        // included.
                        IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OFCT);
                        forecast.LoadFromForm(form);

                        var manager = new ForecastDataManager("");
                        manager.Initialize(forecast);

                        // UpdateRangeAndView runs before the row values change, so the manager
                        // works on the form's current range and view.
                        manager.UpdateRangeAndView(forecast);
                        manager.IncreaseRowValues(form, ForecastDataManager.GetPercentage(form));

                        // Changing row values in code does not move the form out of OK mode by
                        // itself; switching to update mode marks the form as changed. Add mode is
                        // left as it is.
                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                        // Returning here skips the other item checks; the inner and outer finally
                        // blocks still unfreeze and release the form.
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // Mirror of the plus handler: the percentage is lowered first and then the rows
                // are reduced using the value read back from the form.
                if (itemEvent.ItemUID == "MinusPic")
                {
                    form.Freeze(true);

                    try
                    {
                        ForecastDataManager.DecreasePercentage(form);

                        IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OFCT);
                        forecast.LoadFromForm(form);

                        var manager = new ForecastDataManager("");
                        manager.Initialize(forecast);

                        manager.UpdateRangeAndView(forecast);
                        manager.DecreaseRowValues(form, ForecastDataManager.GetPercentage(form));

                        if (form.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;

                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }

                // The "GenForm" user data source holds the unique ID of the generate-forecasts
                // form opened from this form; while it is non-empty, no second one is opened and
                // OnFormCloseBefore blocks closing this form.
                if (itemEvent.ItemUID == "CreateBtn")
                {
                    var ds = form.DataSources;
                    var uds = ds.UserDataSources;
                    var createdForm = uds.Item("GenForm");

                    try
                    {
                        // Any non-empty value counts as a bound form; this check does not test
                        // whether that form is still open.
                        if (!string.IsNullOrEmpty(createdForm.ValueEx))
                        {
                            StatusBarTools.DisplayMessage("DORBEFEN_ThereIsAlreadyABoundGenerateForecastFormToThisForm");
                            return;
                        }

                        // Loads a new generate-forecasts form; the two assignments below then link
                        // both forms, each storing the other's unique ID in a user data source.
                        var generateForecastsForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_GenForcst").LoadForm();

                        var genFormDs = generateForecastsForm.DataSources;
                        var genFormUsFs = genFormDs.UserDataSources;

                        var parrentForm = genFormUsFs.Item("ParentForm");

                        try
                        {
                            // Storing the new form's UID here is what makes later create clicks
                            // and close attempts on this form be refused.
                            createdForm.ValueEx = generateForecastsForm.UniqueID;
                            // The new form gets this form's UID in "ParentForm", so code on that
                            // form can find this form again.
                            parrentForm.ValueEx = form.UniqueID;
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(parrentForm);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(genFormUsFs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(genFormDs);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(createdForm);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to skip. For example,
        /// with "2" stored, the next load is cancelled and "1" is stored, the next is cancelled and
        /// "0" is stored, and the load after that goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var load = uds.Item("Load");

            try
            {
                // A value that Convert.ToInt32 cannot parse, such as an empty string, throws; the
                // empty catch below swallows it and the load proceeds unchanged.
                var number = Convert.ToInt32(load.ValueEx);
                if (number > 0)
                {
                    SetBubbleEvent(false);
                    load.ValueEx = (number - 1).ToString();
                }
            }
            catch { }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(load);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Cancels closing while "GenForm" still holds a bound generate-forecasts form UID, and
        /// shows a message asking the user to close that form first. Closing is allowed again once
        /// that data source is empty.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var ds = form.DataSources;
            var uds = ds.UserDataSources;
            var createdForm = uds.Item("GenForm");
            try
            {
                if (!string.IsNullOrEmpty(createdForm.ValueEx))
                {
                    SetBubbleEvent(false);
                    StatusBarTools.DisplayMessage("DORBEFEN_PleaseCloseTheForecastGenerationFormFirst");
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(createdForm);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Replaces two choose-from-lists with the shared data selector form. Bubbling is switched
        /// off, so the standard list never opens. The target row and the selection kind are stored
        /// in the static fields, and the selector's query, title and column captions are set before
        /// it is loaded.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflE = itemEvent.CFL_Event;

            try
            {
                if (cflE.ChooseFromListUID == "CFL_Revisions")
                {
                    SetBubbleEvent(false);

                    // itemEvent.Row is one-based for the matrix while the "Rows" data table is
                    // zero-based, hence the minus one; GetItemCode returns an empty string for
                    // rows outside the table.
                    var itemCode = GetItemCode(form, itemEvent.Row - 1);
                    // Without an item code, revisions cannot be filtered, so nothing opens;
                    // bubbling is already off, so the standard list does not open either.
                    if (string.IsNullOrEmpty(itemCode)) return;

                    // Row and kind are only stored once the selector is sure to open, so a row
                    // without an item code leaves any earlier pending state as it was.
                    DataSelectorRowNo = itemEvent.Row - 1;
                    DataSelectorType = "Revision";

                    DataSelectorForm.FormUid = FormUID;
                    var revisions = new QueryManager { CommandText = Queries.GetRevisionCodes };
                    revisions.AddParameter("ItemCode", itemCode);
                    // The query gets today's date as a "yyyy-MM-dd" string, so the revisions
                    // offered depend on the date the list is opened.
                    revisions.AddParameter("Date", DateTime.Today.ToString("yyyy-MM-dd"));
                    DataSelectorForm.DataTable = revisions.GetPreparedSQL();
                    // The five captions below are given in the same order as the columns of the
                    // revision query.
                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new string[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_CodeColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_DescriptionColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_StatusColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_ValidFromColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_ValidToColumn")};

                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                }
                else if (cflE.ChooseFromListUID == "CFL_Branches")
                {
                    // Branches need no item filter, so this list opens for any row, including one
                    // without an item code.
                    SetBubbleEvent(false);

                    DataSelectorRowNo = itemEvent.Row - 1;
                    DataSelectorType = "Branch";

                    DataSelectorForm.FormUid = FormUID;
                    // The branch query takes no parameters, so the query text itself is passed as
                    // the selector's data table.
                    DataSelectorForm.DataTable = Queries.GetBranches;
                    DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorBranches_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new string[] { CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_BranchIdColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_BranchNameColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_DefaultWarehouseColumn"),
                                                                   CylaLia.Core.Translations.Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_IsMainBranch") };

                    CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflE);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a choose-from-list selection, writes the first selected row into the form. Find
        /// mode is skipped because the fields then hold search criteria. A null or empty selection
        /// changes nothing, and the COM objects are still released.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var cflE = itemEvent.CFL_Event;
            var cflData = cflE.SelectedObjects;

            try
            {
                if (form.Mode == BoFormMode.fm_FIND_MODE) return;
                if (cflData == null) return;

                var dataRows = cflData.Rows;

                try
                {
                    if (dataRows.Count == 0) return;

                    try
                    {
                        // The Freeze(true) call sits inside the try, so the finally unfreezes the
                        // form on the early return for an empty owner code as well.
                        form.Freeze(true);

                        switch(cflE.ChooseFromListUID)
                        {
                            case "CFL_Owners":
                                // The owner code is set through the document rather than the item
                                // directly: the form is read into a forecast, U_OwnerCode is
                                // replaced, and the whole document is written back.
                                IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OFCT);
                                forecast.LoadFromForm(form);

                                // Only row 0 of the selection is read, so with several rows
                                // selected just the first user code is used.
                                var val = cflData.GetValue("USER_CODE", 0);

                                var value = val.ToString();

                                if (string.IsNullOrEmpty(value)) return;

                                forecast.U_OwnerCode = value;

                                forecast.LoadToForm(form);
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                break;

                            case "CFL_Items":
                            case "CFL_Branches":
                            case "CFL_Warehouses":
                                // Passes the zero-based data table row, that is the one-based
                                // matrix row minus one.
                                HandleChooseFromList(form, cflData, cflE.ChooseFromListUID, itemEvent.Row - 1);
                                break;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataRows);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflData);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cflE);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Receives the result of the data selector opened by OnChooseFromListBefore. It only acts
        /// when a selector form is registered, a row and kind are pending, and the target form is a
        /// forecast form. Only the first entry of the sorted result, the one with the lowest key,
        /// is used. A revision writes code and name into the pending row; a branch writes its ID.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // The form is looked up by UID here and again below; both lookups run only after the
            // string and row checks, since && stops at the first false one.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && DataSelectorRowNo != -1 && !string.IsNullOrEmpty(DataSelectorType) && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_Forecast")
            {
                var form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);

                try
                {
                    form.Freeze(true);

                    // Both the result list and its first row's dictionary must be non-empty;
                    // otherwise the pending state is just cleared in the finally block.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        if (DataSelectorType == "Revision")
                        {
                            var revisionCode = (string)data[data.Keys[0]]["RevisionCode"];
                            var revisionName = (string)data[data.Keys[0]]["RevisionName"];

                            // The early returns here and for the branch still run the finally
                            // block, so the pending row and kind are cleared and the selector is
                            // disposed in every case.
                            if (string.IsNullOrEmpty(revisionCode))
                                return;

                            SetRevisionCode(form, DataSelectorRowNo, revisionCode, revisionName);

                            // Unlike the choose-from-list handlers, any mode other than add is
                            // switched to update here, not only OK mode.
                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (DataSelectorType == "Branch")
                        {
                            // The branch ID is read with ToString, so a numeric column value works
                            // too; the value "0" is rejected like an empty one.
                            var id = data[data.Keys[0]]["BranchId"].ToString();

                            if (string.IsNullOrEmpty(id) || id == "0")
                                return;

                            SetBranchId(form, DataSelectorRowNo, id);

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    // Resetting both static fields means a later selector result with no new
                    // choose-from-list request does nothing.
                    DataSelectorRowNo = -1;
                    DataSelectorType = "";

                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }

        /// <summary>
        /// Before the owner code link arrow is pressed, cancels the default link action and opens
        /// the standard user form instead. The owner code is looked up in OUSR and the numeric
        /// USERID is passed as the form key. An empty code or an unknown user does nothing.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                if(itemEvent.ItemUID == "OCodeLnk")
                {
                    SetBubbleEvent(false);

                    IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OFCT);
                    forecast.LoadFromForm(form);

                    if (string.IsNullOrEmpty(forecast.U_OwnerCode)) return;

                    var userId = GetUserId(forecast.U_OwnerCode);
                    if (string.IsNullOrEmpty(userId)) return;

                    Core.Connection.ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_User, "", userId);
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "RowsMtx" && itemEvent.ColUID == "RevCode")
                {
                    SetBubbleEvent(false);

                    var items = form.Items;
                    var item = items.Item("RowsMtx");
                    var matrix = item.Specific as SAPbouiCOM.Matrix;
                    var lDs = form.DataSources;
                    var lDts = lDs.DataTables;
                    var lDt = lDts.Item("Rows");
                    var lRows = lDt.Rows;

                    var rowNo = itemEvent.Row - 1;

                    try
                    {
                        // Flushing first makes the data table hold what the user typed in the
                        // matrix, not the last values loaded into it.
                        matrix.FlushToDataSource();

                        // A row outside the data table, including row 0 from an event with no row,
                        // is ignored.
                        if (rowNo >= 0 && rowNo < lRows.Count)
                        {
                            var itemCode = lDt.GetValue("ItemCode", rowNo).ToString();

                            if (string.IsNullOrEmpty(itemCode))
                                return;

                            // An item without a details record gives an empty ID, and then no form
                            // opens.
                            var detailsId = GetItemDetailsId(itemCode);
                            if (string.IsNullOrEmpty(detailsId)) return;

                            CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_1", detailsId, ObjectTypes.oIDT);
                        }
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lRows);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lDt);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lDts);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(lDs);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    }
                }
                else if (itemEvent.ItemUID == "RowsMtx" && itemEvent.ColUID == "BranchCode")
                {
                    SetBubbleEvent(false);
                    try { CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("8578").Activate(); }
                    catch { }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// When the view combo actually changes, snaps the date range to the new view and rebuilds
        /// the grid. Weekly moves both dates to the Monday of their week and keeps at least seven
        /// days between them. Monthly widens the range to whole months. For example, a range from
        /// the 10th of one month to the 20th of the next becomes the 1st of the first month to the
        /// last day of the second.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;

            try
            {
                if (itemEvent.ItemUID == "ViewCmb" && itemEvent.ItemChanged)
                {
                    try
                    {
                        form.Freeze(true);

                        IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OFCT);
                        forecast.LoadFromForm(form);

                        if (forecast.U_View == ViewType.Weekly)
                        {
                            // Getting start date of the week
                            forecast.U_StartDate = GetStartWeek(forecast.U_StartDate);
                            // Both ends are snapped, so the end becomes the Monday starting the
                            // end date's week, not that week's last day.
                            forecast.U_EndDate = GetStartWeek(forecast.U_EndDate);

                            // Checking if chosen date range is at least one week long
                            if ((forecast.U_EndDate - forecast.U_StartDate).Days < 7) forecast.U_EndDate = forecast.U_EndDate.AddDays(7);
                        }
                        else if (forecast.U_View == ViewType.Monthly)
                        {
                            // Keeps the start's month and sets day 1; the end below uses
                            // DaysInMonth, so February gets 28 or 29 as the year requires.
                            forecast.U_StartDate = new DateTime(forecast.U_StartDate.Year, forecast.U_StartDate.Month, 1);
                            forecast.U_EndDate = new DateTime(forecast.U_EndDate.Year, forecast.U_EndDate.Month, DateTime.DaysInMonth(forecast.U_EndDate.Year, forecast.U_EndDate.Month));
                        }

                        // The manager is initialized with the snapped document before LoadToForm
                        // and UpdateRangeAndView, so the form's fields and the manager's range
                        // match before LoadData refills the grid.
                        var manager = new ForecastDataManager("");
                        manager.Initialize(forecast);

                        forecast.LoadToForm(form);
                        manager.UpdateRangeAndView(forecast);
                        manager.LoadData(form, true, true);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a resize, places the header items at font-scaled horizontal positions and
        /// stretches the frame rectangle and rows matrix to fill the space between the owner code
        /// field and the bottom buttons. Any exception, such as a missing item, is swallowed by the
        /// outer catch, so the form just keeps its old layout.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;

                var endDateLabelItem = items.Item("EDateLbl");
                var endDateItem = items.Item("EDateTbx");
                var viewLabelItem = items.Item("ViewLbl");
                var viewItem = items.Item("ViewCmb");

                var rec = items.Item("Rec");
                var rows = items.Item("RowsMtx");

                var zoom = items.Item("1");
                var close = items.Item("2");
                var create = items.Item("CreateBtn");

                var plusPicItem = items.Item("PlusPic");

                var percentageItem = items.Item("PercTbx");
                var percentageLabelItem = items.Item("PercLbl");

                var minusPicItem = items.Item("MinusPic");

                var ownerCodeItem = items.Item("OCodeTbx");

                try
                {
                    form.Freeze(true);

                    // These left positions are fixed design values passed through
                    // FormTools.UpdateByFontSize, so they follow the font size and not the form
                    // width; only the frame, matrix and buttons below depend on the client size.
                    endDateLabelItem.Left = FormTools.UpdateByFontSize(200);
                    endDateItem.Left = FormTools.UpdateByFontSize(295);

                    viewLabelItem.Left = FormTools.UpdateByFontSize(400);
                    viewItem.Left = FormTools.UpdateByFontSize(460);

                    plusPicItem.Left = FormTools.UpdateByFontSize(460);
                    percentageItem.Left = FormTools.UpdateByFontSize(478);
                    percentageLabelItem.Left = FormTools.UpdateByFontSize(516);
                    minusPicItem.Left = FormTools.UpdateByFontSize(534);

                    var formWidth = form.ClientWidth;
                    var formHeight = form.ClientHeight;

                    var offset = FormTools.UpdateByFontSize(11);

                    // Everything below is measured from the bottom edge of the owner code field.
                    var ownerCodeEnding = ownerCodeItem.Top + ownerCodeItem.Height;

                    rec.Left = 5;
                    rec.Top = ownerCodeEnding + offset;
                    rec.Width = formWidth - 30;
                    // The frame takes the height left after its top, the bottom button height and
                    // a scaled gap of 15. For example, with a client height of 600, a frame top of
                    // 120 and buttons 20 high at a scale of 1, the height is 600 − 120 − 20 − 15 =
                    // 445.
                    rec.Height = formHeight - rec.Top - zoom.Height - FormTools.UpdateByFontSize(15);
                    
                    // The matrix sits 5 pixels inside the frame on each side: left 10 against 5,
                    // top 5 lower, width 10 less (formWidth − 40 against formWidth − 30) and
                    // height 10 less.
                    rows.Left = 10;
                    rows.Top = ownerCodeEnding + 5 + offset;
                    rows.Width = formWidth - 40;
                    rows.Height = rec.Height - 10;

                    // The buttons go 15 pixels below the frame's bottom edge; with the example
                    // above that is 120 + 445 + 15 = 580.
                    var confBtnTop = rec.Top + rec.Height + 15;

                    zoom.Top = confBtnTop;
                    close.Top = confBtnTop;

                    // Right-aligns the create button with the frame; with a client width of 800
                    // the frame ends at 5 + 770 = 775, so the button's left is 775 minus its
                    // width.
                    create.Left = rec.Left + rec.Width - create.Width;
                    create.Top = confBtnTop;
                }
                finally
                {
                    // Unfreezing comes first so the form redraws even if a release call fails.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ownerCodeItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(minusPicItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(percentageLabelItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(percentageItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(plusPicItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(create);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(close);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(zoom);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rec);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(viewItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(viewLabelItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(endDateItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(endDateLabelItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch { }
        }

        /// <summary>
        /// After validation of one of the registered items, reads the form into a forecast. For the
        /// two date fields it replaces empty or out-of-range dates, orders them, snaps them to the
        /// view and rebuilds the grid. For the code, view and matrix items it only writes the
        /// document back to the form. Errors are reported through ExceptionHandler, and the form is
        /// always unfrozen and released.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the listed fields trigger a rebuild, and only when the value really changed.
            // In find mode the fields hold search criteria and not data.
            if (itemEvent.ItemChanged && _validateItems.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {
                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);

                    IForecast forecast = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OFCT);
                    forecast.LoadFromForm(form);

                    if (itemEvent.ItemUID == "SDateTbx" || itemEvent.ItemUID == "EDateTbx")
                    {
                        // DateTime.MinValue: 01/01/0001 00:00:00
                        // DateTime.MaxValue: 31/12/9999 23:59:59

                        if (forecast.U_StartDate == DateTime.MinValue || forecast.U_StartDate == DateTime.MaxValue || forecast.U_StartDate.Date == new DateTime(1899, 12, 30)) forecast.U_StartDate = DateTime.Today;
                        // An empty end date becomes the last day of the current month, so an empty
                        // range runs from today to the end of this month.
                        if (forecast.U_EndDate == DateTime.MinValue || forecast.U_EndDate == DateTime.MaxValue || forecast.U_EndDate.Date == new DateTime(1899, 12, 30)) forecast.U_EndDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month));

                        // An end before the start is raised to the start, giving a range of one
                        // day before the view snapping below widens it.
                        if (forecast.U_StartDate > forecast.U_EndDate) forecast.U_EndDate = forecast.U_StartDate;

                        if (forecast.U_View == ViewType.Monthly)
                        {
                            forecast.U_StartDate = new DateTime(forecast.U_StartDate.Year, forecast.U_StartDate.Month, 1);
                            forecast.U_EndDate = new DateTime(forecast.U_EndDate.Year, forecast.U_EndDate.Month, DateTime.DaysInMonth(forecast.U_EndDate.Year, forecast.U_EndDate.Month));
                        }
                        else if (forecast.U_View == ViewType.Weekly)
                        {
                            // Getting start date of the week
                            forecast.U_StartDate = GetStartWeek(forecast.U_StartDate);
                            // Same weekly snap as in OnComboSelectAfter: if both dates fall in the
                            // same week they both become that Monday, the difference is 0 days,
                            // and the end is moved to the next Monday.
                            forecast.U_EndDate = GetStartWeek(forecast.U_EndDate);

                            // Checking if chosen date range is at least one week long
                            if ((forecast.U_EndDate - forecast.U_StartDate).Days < 7) forecast.U_EndDate = forecast.U_EndDate.AddDays(7);
                        }

                        // The order matches OnComboSelectAfter: initialize the manager with the
                        // adjusted document, push the dates back to the form, update range and
                        // view, then reload the rows.
                        var manager = new ForecastDataManager("");
                        manager.Initialize(forecast);

                        forecast.LoadToForm(form);
                        manager.UpdateRangeAndView(forecast);
                        manager.LoadData(form, true, true);
                    }
                    else
                    {
                        // For the other registered items the document is just written back, with
                        // no grid rebuild.
                        forecast.LoadToForm(form);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Limits every handler in this class to forms whose type is "DORBEFEN_Forecast"; events
        /// from other form types are not handled.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Forecast";
        }

        /// <summary>
        /// Writes a branch ID into the "BranchCode" column of one data table row and reloads the
        /// matrix from the data table so it shows the new value. A row of -1 or one past the end of
        /// the table changes nothing.
        /// </summary>
        private void SetBranchId(SAPbouiCOM.Form form, int rowNo, string id)
        {
            var ds = form.DataSources;
            var ldts = ds.DataTables;
            var dt = ldts.Item("Rows");
            var rows = dt.Rows;

            var items = form.Items;
            var item = items.Item("RowsMtx");

            var matrix = item.Specific as SAPbouiCOM.Matrix;

            try
            {
                if (rowNo == -1 || rows.Count <= rowNo) return;

                dt.SetValue("BranchCode", rowNo, id);

                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ldts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Writes a revision code and name into one data table row and reloads the matrix. A row of
        /// -1 or one past the end of the table changes nothing.
        /// </summary>
        private void SetRevisionCode(SAPbouiCOM.Form form, int rowNo, string code, string name)
        {
            var ds = form.DataSources;
            var ldts = ds.DataTables;
            var dt = ldts.Item("Rows");
            var rows = dt.Rows;

            var items = form.Items;
            var rowsMtxItem = items.Item("RowsMtx");

            var matrix = rowsMtxItem.Specific as SAPbouiCOM.Matrix;

            try
            {
                if (rowNo == -1 || rows.Count <= rowNo) return;

                dt.SetValue("RevCode", rowNo, code);
                dt.SetValue("RevName", rowNo, name);

                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rowsMtxItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ldts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Returns the item code of a zero-based data table row after flushing the matrix, so a
        /// code typed but not yet flushed is seen. An out-of-range row or -1 gives an empty string.
        /// </summary>
        private string GetItemCode(SAPbouiCOM.Form form, int rowNo)
        {
            var ds = form.DataSources;
            var ldts = ds.DataTables;
            var dt = ldts.Item("Rows");
            var rows = dt.Rows;

            var items = form.Items;
            var item = items.Item("RowsMtx");

            var matrix = item.Specific as SAPbouiCOM.Matrix;

            try
            {
                matrix.FlushToDataSource();

                if (rowNo == -1 || rows.Count <= rowNo) return "";

                return dt.GetValue("ItemCode", rowNo);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ldts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Returns the Monday on or before the given date with the time removed. DayOfWeek counts
        /// Sunday as 0, so the offset from Monday is (7 + day − 1) % 7. For example, Sunday gives
        /// (7 − 1) % 7 = 6 days back, Monday gives 0 and Wednesday gives 2.
        /// </summary>
        private DateTime GetStartWeek(DateTime date)
        {
            int diff = (7 + ((int)date.DayOfWeek - 1)) % 7;
            return date.AddDays(-1 * diff).Date;
        }

        /// <summary>
        /// Copies the first selected row of a choose-from-list into a zero-based data table row. An
        /// item pick fills item code and name, the default active revision and the item's default
        /// warehouse; a warehouse pick fills the warehouse code. If the edited row is the last one,
        /// an empty row is appended. The matrix is then reloaded and OK mode becomes update mode.
        /// </summary>
        private void HandleChooseFromList(SAPbouiCOM.Form form, SAPbouiCOM.DataTable cflData, string cflId, int rowNo)
        {
            string itemCode = "";
            string itemName = "";

            switch (cflId)
            {
                case "CFL_Items":
                    itemCode = cflData.GetValue("ItemCode", 0).ToString();
                    itemName = cflData.GetValue("ItemName", 0).ToString();
                    break;

                case "CFL_Warehouses":
                    itemCode = cflData.GetValue("WhsCode", 0).ToString();
                    break;
            }
            // An empty code, which includes any list ID not handled above, returns before any COM
            // objects are obtained, so nothing needs releasing.
            if (string.IsNullOrEmpty(itemCode)) return;

            var items = form.Items;
            var item = items.Item("RowsMtx");

            var matrix = item.Specific as SAPbouiCOM.Matrix;

            var ds = form.DataSources;
            var ldts = ds.DataTables;
            var dt = ldts.Item("Rows");
            var rows = dt.Rows;
            try
            {
                // Flushing before the data table changes keeps other edits the user made in the
                // matrix, because the matrix is reloaded from the table below.
                matrix.FlushToDataSource();

                if (rowNo >= 0 && rowNo < rows.Count)
                {
                    switch (cflId)
                    {
                        case "CFL_Items":
                            dt.SetValue("ItemCode", rowNo, itemCode);
                            dt.SetValue("ItemName", rowNo, itemName);
                            // The revision code and name come from two separate queries with the
                            // same filter.
                            dt.SetValue("RevCode", rowNo, GetDefaultRevision(itemCode));
                            dt.SetValue("RevName", rowNo, GetDefaultRevisionName(itemCode));
                            // The warehouse is taken from the item list's "DfltWH" column, so an
                            // item pick also replaces any warehouse already on the row.
                            dt.SetValue("WhsCode", rowNo, cflData.GetValue("DfltWH", 0).ToString());

                            // Adds new row if current one edited is the last one
                            if (rowNo == rows.Count - 1)
                            {
                                // Appending when the last row is edited keeps an empty row at the
                                // bottom to enter the next item. RowNo is one-based: with 3 rows
                                // and row index 2 edited, the new row gets index 3 and RowNo 4.
                                rows.Add();
                                dt.SetValue("RowNo", rows.Count - 1, rows.Count);
                            }
                            break;

                        case "CFL_Warehouses":
                            // For warehouses the selected code goes straight into WhsCode; the
                            // itemCode variable holds the warehouse code here.
                            dt.SetValue("WhsCode", rowNo, itemCode);
                            // Adds new row if current one edited is the last one
                            if (rowNo == rows.Count - 1)
                            {
                                rows.Add();
                                dt.SetValue("RowNo", rows.Count - 1, rows.Count);
                            }
                            break;
                    }

                    // The matrix is reloaded only when the row was in range; otherwise the data
                    // table and form mode stay unchanged.
                    matrix.LoadFromDataSourceEx(false);

                    if (form.Mode == BoFormMode.fm_OK_MODE)
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dt);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ldts);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        private string GetDefaultRevision(string itemCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_IDT1";
            qm.SetSimpleResultFields(new string[] { "U_Code" });
            qm.SetSimpleWhereFields(new string[] { "U_ParentItemCode", "U_Default", "U_Status" });

            using (var rs = qm.ExecuteSimpleParameters("", new object[] { itemCode, "Y", "ACT" }))
            {
                if (rs.RecordCount == 0) return "";
                return rs.Fields.Item("U_Code").Value.ToString();
            }
        }

        /// <summary>
        /// Same filter as GetDefaultRevision but returns the revision's description, used as the
        /// revision name shown in the row.
        /// </summary>
        private string GetDefaultRevisionName(string itemCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_IDT1";
            qm.SetSimpleResultFields(new string[] { "U_Description" });
            qm.SetSimpleWhereFields(new string[] { "U_ParentItemCode", "U_Default", "U_Status" });

            using (var rs = qm.ExecuteSimpleParameters("", new object[] { itemCode, "Y", "ACT" }))
            {
                if (rs.RecordCount == 0) return "";
                return rs.Fields.Item("U_Description").Value.ToString();
            }
        }

        private string GetItemDetailsId(string itemCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OIDT";
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { "U_ItemCode" });

            using (var rs = qm.ExecuteSimpleParameters("", new object[] { itemCode }))
            {
                if (rs.RecordCount == 0) return "";
                return rs.Fields.Item("Code").Value.ToString();
            }
        }

        /// <summary>
        /// Maps a user code to the USERID key from OUSR, which OpenForm needs for the user form, or
        /// an empty string when no user matches.
        /// </summary>
        private string GetUserId(string userCode)
        {
            var qm = new QueryManager();
            qm.SimpleTableName = "OUSR";
            qm.SetSimpleResultFields(new string[] { "USERID" });
            qm.SetSimpleWhereFields(new string[] { "USER_CODE" });

            using (var rs = qm.ExecuteSimpleParameters("", new object[] { userCode }))
            {
                if (rs.RecordCount == 0) return "";
                return rs.Fields.Item("USERID").Value.ToString();
            }
        }
    }
}
