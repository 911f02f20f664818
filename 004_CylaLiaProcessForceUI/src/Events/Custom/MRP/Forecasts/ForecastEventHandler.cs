/*
 * Drives the forecast form of type DORBEFEN_Forecast. It keeps the start and end dates aligned to
 * the weekly or monthly view and reloads the rows matrix through ForecastDataManager. It also
 * scales row values by a percentage, fills matrix rows from choose-from-lists, opens linked
 * records and lays out controls on resize. Most handlers rebuild an IForecast document from the
 * form, change it and write it back before the data manager uses it. Revision and branch picks
 * take two steps that share static fields: the before-handler records row and kind and opens the
 * DataSelector form, and OnDataSelectionAfter writes the pick and clears them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.UDO;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.SAPEvents;
using CylaLia.Core.UI.Tools.SAPEvents.Args;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.MRP.Forecast;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Tools.MRP.Forecast;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools.DataSelector;
using ObjectTypes = CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// Handles item events for forecast forms. HandleEvent limits it to forms of type
    /// DORBEFEN_Forecast, and the static selector fields below are shared by every open forecast
    /// form.
    /// </summary>
    [EnableEvent("DORBEFEN_Forecast")]
    class ForecastEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Builds the set of item UIDs whose validate event makes OnValidateAfter re-read the
        /// document: the code, both dates, the view combo and the rows matrix.
        /// </summary>
        public ForecastEventHandler()
        {
            _validateItems = new List<string>(1);
            _validateItems.Add("CodeTbx");
            _validateItems.Add("SDateTbx");
            _validateItems.Add("EDateTbx");
            _validateItems.Add("ViewCmb");
            _validateItems.Add("RowsMtx");
        }
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // The plus icon raises the percentage shown on the form. The rows are then
                // recomputed from a fresh document, so the change applies to the date range and
                // view now on screen.
                if (itemEvent.ItemUID == "PlusPic")
                {
                    // Freezing holds back redraw while many cells change, and the finally
                    // unfreezes even when a step throws.
                    form.Freeze(true);
                    try
                    {
                        ForecastDataManager.IncreasePercentage(form);

                        // The document only carries the form's header values here. LoadFromForm
                        // copies them, so the data manager works with the dates and view currently
                        // entered.
                        IForecast document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Forecast);
                        (document as UIUDOBean).LoadFromForm(form);

                        ForecastDataManager dataManager = new ForecastDataManager("");
                        dataManager.Initialize(document);
                        dataManager.UpdateRangeAndView(document);

                        // GetPercentage reads back the value IncreasePercentage just wrote, so
                        // these calls must stay in this order.
                        dataManager.IncreaseRowValues(form, ForecastDataManager.GetPercentage(form));

                        // Only OK mode is moved to update mode so that the scaled rows can be
                        // saved; add and find modes are left as they are.
                        if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "MinusPic")
                {
                    form.Freeze(true);
                    try
                    {
                        ForecastDataManager.DecreasePercentage(form);

                        IForecast document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Forecast);
                        (document as UIUDOBean).LoadFromForm(form);

                        ForecastDataManager dataManager = new ForecastDataManager("");
                        dataManager.Initialize(document);
                        dataManager.UpdateRangeAndView(document);

                        dataManager.DecreaseRowValues(form, ForecastDataManager.GetPercentage(form));

                        if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "CreateBtn")
                {
                    DataSource source = form.DataSources;
                    UserDataSources sources = source.UserDataSources;
                    // GenForm holds the UniqueID of a generation form already opened from this
                    // form; an empty value means none is bound.
                    UserDataSource s = sources.Item("GenForm");
                    try
                    {
                        if (!string.IsNullOrEmpty(s.ValueEx))
                        {
                            // Only one generation form per forecast form is allowed. A second
                            // click shows a message and opens nothing, and the finally blocks
                            // still release the wrappers.
                            StatusBarTools.DisplayMessage("DORBEFEN_ThereIsAlreadyABoundGenerateForecastFormToThisForm");
                            return;
                        }

                        // Opens the generation form and links the two forms both ways: this form
                        // stores the new form's UID in GenForm, and the new form stores this
                        // form's UID in ParentForm.
                        Form genForm = FormDispatcher.Dispatch("DORBEFEN_GenForcst").LoadForm(null);
                        DataSource dataSource = genForm.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource parentFormUds = userDataSources.Item("ParentForm");
                        try
                        {
                            s.ValueEx = genForm.UniqueID;
                            parentFormUds.ValueEx = form.UniqueID;
                        }
                        finally
                        {
                            // Wrappers taken from the generation form are released here, inner
                            // before outer; the outer finally then does the same for this form's
                            // data sources.
                            Memory.ReleaseComObject(parentFormUds);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(s);
                        Memory.ReleaseComObject(sources);
                        Memory.ReleaseComObject(source);
                    }
                }
            }
            finally
            {
                // The form wrapper from the event is released on every path, including the early
                // return above.
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Treats the Load user data source as a countdown of matrix loads to suppress.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            DataSource source = form.DataSources;
            UserDataSources sources = source.UserDataSources;
            UserDataSource load = sources.Item("Load");
            try
            {
                // Example: with Load at "2", this load is cancelled and Load becomes "1". The next
                // load is cancelled and Load becomes "0", and the third load proceeds. A value
                // that fails to convert is swallowed by the empty catch, and the load goes ahead.
                Int32 loadValue = Convert.ToInt32(load.ValueEx);
                if (loadValue > 0)
                {
                    this.SetBubbleEvent(false);
                    load.ValueEx = (loadValue - 1).ToString();
                    return;
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(load);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(source);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Closing is cancelled while GenForm still names a linked generation form, and the status
        /// message asks the user to close that form first.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            DataSource source = form.DataSources;
            UserDataSources sources = source.UserDataSources;
            UserDataSource gen = sources.Item("GenForm");
            try
            {
                if (!string.IsNullOrEmpty(gen.ValueEx))
                {
                    this.SetBubbleEvent(false);
                    StatusBarTools.DisplayMessage("DORBEFEN_PleaseCloseTheForecastGenerationFormFirst");
                    return;
                }
            }
            finally
            {
                Memory.ReleaseComObject(gen);
                Memory.ReleaseComObject(sources);
                Memory.ReleaseComObject(source);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Replaces two standard choose-from-lists with the DataSelector form. Both branches cancel
        /// the default list first, so when the revision branch returns for a row without an item,
        /// no list appears at all.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            try
            {
                string cflId = chooseFromListEvent.ChooseFromListUID;
                if (cflId == "CFL_Revisions")
                {
                    this.SetBubbleEvent(false);
                    // itemEvent.Row is the matrix's 1-based row while the Rows data table is
                    // 0-based, hence the minus one: matrix row 1 reads data-table index 0.
                    string itemCode = GetItemCode(form, itemEvent.Row - 1);
                    // Revisions are listed per item, so a row with no item code gets no selector.
                    if (string.IsNullOrEmpty(itemCode)) return;

                    // These static fields carry the target row and the kind of pick to
                    // OnDataSelectionAfter, which runs later when the user confirms the selector.
                    DataSelectorRowNo = itemEvent.Row - 1;
                    DataSelectorType = "Revision";

                    DataSelectorForm.FormUid = FormUID;
                    // Single quotes in the item code are doubled before it is placed into the
                    // query text, and today's date is inserted in yyyy-MM-dd form.
                    DataSelectorForm.DataTable = string.Format(Queries.GetRevisionCodes, itemCode.Replace("'", "''"), DateTime.Today.ToString("yyyy-MM-dd"));
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_CodeColumn"),
                                                                   Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_DescriptionColumn"),
                                                                   Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_StatusColumn"),
                                                                   Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_ValidFromColumn"),
                                                                   Translation.GetTranslatedMessage("DataSelectorRevisions_DataSelector_ValidToColumn") };

                    FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                }
                else if (cflId == "CFL_Branches")
                {
                    // Branch picks follow the same path but list branches with no item filter, so
                    // they work on any row, even one without an item.
                    this.SetBubbleEvent(false);
                    DataSelectorRowNo = itemEvent.Row - 1;
                    DataSelectorType = "Branch";

                    DataSelectorForm.FormUid = FormUID;
                    DataSelectorForm.DataTable = Queries.GetBranches;
                    DataSelectorForm.Title = Translation.GetTranslatedMessage("DataSelectorBranches_DataSelectorTitle");
                    DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_BranchIdColumn"), Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_BranchNameColumn"),
                                                                   Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_DefaultWarehouseColumn"), Translation.GetTranslatedMessage("DataSelectorBranches_DataSelector_IsMainBranch")};

                    FormDispatcher.Dispatch("DataSelector").LoadForm(null);
                }
            }
            finally
            {
                // The event wrappers are released on every path, including the early return for an
                // empty item code.
                Memory.ReleaseComObject(chooseFromListEvent);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Applies a confirmed choose-from-list selection. Nothing happens in find mode or when the
        /// selection table is missing or empty, and only the first selected row is read.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
            DataTable dataTable = chooseFromListEvent.SelectedObjects;
            try
            {
                if (form.Mode == BoFormMode.fm_FIND_MODE) return;
                if (dataTable == null) return;

                SAPbouiCOM.DataRows rows = dataTable.Rows;
                try
                {
                    if (rows.Count == 0) return;
                    try
                    {
                        form.Freeze(true);

                        string cflId = chooseFromListEvent.ChooseFromListUID;

                        if (cflId == "CFL_Owners")
                        {
                            // Owner pick: the user code is put into the document's owner field,
                            // and the whole document is written back to the form with the other
                            // header values as they were read.
                            IForecast document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Forecast);
                            (document as UIUDOBean).LoadFromForm(form);

                            string userCode = dataTable.GetValue("USER_CODE", 0).ToString();
                            // An empty user code leaves the form untouched; the return still runs
                            // the finally blocks that unfreeze the form and release the wrappers.
                            if (string.IsNullOrEmpty(userCode)) return;

                            document.U_OwnerCode = userCode;
                            (document as UIUDOBean).LoadToForm(form);
                            if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                            return;
                        }

                        // Item, branch and warehouse picks go to HandleChooseFromList with the
                        // 0-based data-table row.
                        if (cflId == "CFL_Items" || cflId == "CFL_Branches" || cflId == "CFL_Warehouses")
                            HandleChooseFromList(form, dataTable, chooseFromListEvent.ChooseFromListUID, itemEvent.Row - 1);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(rows);
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(chooseFromListEvent);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Second half of the revision and branch picks started in OnChooseFromListBefore. It acts
        /// only while a session is pending (holder UID set, row not -1, kind set) and the target is
        /// a forecast form.
        /// </summary>
        public override void OnDataSelectionAfter(string FormUid, SortedList<Int32, Dictionary<string, object>> data)
        {
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && DataSelectorRowNo != -1 && !string.IsNullOrEmpty(DataSelectorType) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_Forecast")
            {
                Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the first entry of the sorted selection, the one with the lowest key,
                    // is used. An empty selection just falls through to the cleanup.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        if (DataSelectorType == "Revision")
                        {
                            string code = (string)data[data.Keys[0]]["RevisionCode"];
                            string name = (string)data[data.Keys[0]]["RevisionName"];
                            // An empty revision code leaves the row unchanged; the return still
                            // runs the finally that ends the session.
                            if (string.IsNullOrEmpty(code)) return;
                            SetRevisionCode(form, DataSelectorRowNo, code, name);
                            // Unlike the choose-from-list path, every mode except add is moved to
                            // update mode here.
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                        else if (DataSelectorType == "Branch")
                        {
                            string id = data[data.Keys[0]]["BranchId"].ToString();
                            // An empty or "0" branch id leaves the row unchanged.
                            if (string.IsNullOrEmpty(id) || id == "0") return;
                            SetBranchId(form, DataSelectorRowNo, id);
                            if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Errors are registered rather than rethrown, so the cleanup below always
                    // runs.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Resetting the statics and disposing both selector objects ends the session,
                    // so the guard above rejects any later selection until a new before-handler
                    // sets them again.
                    DataSelectorRowNo = -1;
                    DataSelectorType = "";
                    form.Freeze(false);
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }
            }
        }
        /// <summary>
        /// The owner-code link arrow is handled here in place of the default behaviour. The owner's
        /// user code is mapped to its USERID through GetUserId and the standard user form is opened
        /// for it; with no owner or no matching user, nothing opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "OCodeLnk")
                {
                    this.SetBubbleEvent(false);
                    IForecast document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Forecast);
                    (document as UIUDOBean).LoadFromForm(form);

                    if (!string.IsNullOrEmpty(document.U_OwnerCode))
                    {
                        string userId = GetUserId(document.U_OwnerCode);
                        if (!string.IsNullOrEmpty(userId)) ConnectionHolder.Application.OpenForm(BoFormObjectEnum.fo_User, "", userId);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Replaces the default link behaviour for the revision and branch columns of the rows
        /// matrix.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "RowsMtx" && itemEvent.ColUID == "RevCode")
                {
                    this.SetBubbleEvent(false);
                    Items items = form.Items;
                    Item item = items.Item("RowsMtx");
                    Matrix matrix = item.Specific as Matrix;
                    DataSource source = form.DataSources;
                    DataTables tables = source.DataTables;
                    DataTable rows = tables.Item("Rows");
                    SAPbouiCOM.DataRows dataRows = rows.Rows;
                    int rowNo = itemEvent.Row - 1;
                    try
                    {
                        // Flushes pending matrix edits into the Rows table, so the item code read
                        // below matches what the user sees.
                        matrix.FlushToDataSource();
                        // A matrix row of 0 gives -1 here and is skipped, as is any row past the
                        // end of the table.
                        if (rowNo >= 0 && rowNo < dataRows.Count)
                        {
                            string itemCode = rows.GetValue("ItemCode", rowNo).ToString();
                            if (!string.IsNullOrEmpty(itemCode))
                            {
                                // The revision link opens the item details record found for the
                                // row's item, not a revision record; with no details record,
                                // nothing opens.
                                string detailId = GetItemDetailsId(itemCode);
                                if (!string.IsNullOrEmpty(detailId)) FormOpener.OpenMasterDataForm("DORBEFEN_1", detailId, ObjectTypes.DORBEFEN_ItemDetails);
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(dataRows);
                        Memory.ReleaseComObject(rows);
                        Memory.ReleaseComObject(tables);
                        Memory.ReleaseComObject(source);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
                else if (itemEvent.ItemUID == "RowsMtx" && itemEvent.ColUID == "BranchCode")
                {
                    this.SetBubbleEvent(false);
                    try
                    {
                        // The branch link activates menu 8578, and any exception from the lookup
                        // or activation is swallowed, so the click then does nothing.
                        ConnectionHolder.Application.Menus.Item("8578").Activate();
                    }
                    catch
                    {

                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// A changed view choice re-aligns the date range to that view and reloads the rows.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            try
            {
                if (itemEvent.ItemUID == "ViewCmb" && itemEvent.ItemChanged)
                {
                    try
                    {
                        form.Freeze(true);
                        IForecast document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Forecast);
                        (document as UIUDOBean).LoadFromForm(form);

                        // Weekly: both dates snap back to their Monday, and a range shorter than
                        // seven days is stretched. Example: a start on Wednesday the 3rd and an
                        // end on Friday the 5th both become Monday the 1st; the span is 0 days, so
                        // the end moves to Monday the 8th.
                        if (document.U_View == ViewType.Weekly)
                        {
                            document.U_StartDate = GetStartWeek(document.U_StartDate);
                            document.U_EndDate = GetStartWeek(document.U_EndDate);

                            TimeSpan span = document.U_EndDate - document.U_StartDate;
                            if (span.Days < 7) document.U_EndDate = document.U_EndDate.AddDays(7);
                        }
                        else if (document.U_View == ViewType.Monthly)
                        {
                            // Monthly: the range widens to whole months. Example: 14 Feb 2024 to
                            // 10 Apr 2024 becomes 1 Feb 2024 to 30 Apr 2024; DaysInMonth also
                            // gives 29 for February 2024.
                            document.U_StartDate = new DateTime(document.U_StartDate.Year, document.U_StartDate.Month, 1);
                            document.U_EndDate = new DateTime(document.U_EndDate.Year, document.U_EndDate.Month, DateTime.DaysInMonth(document.U_EndDate.Year, document.U_EndDate.Month));
                        }

                        ForecastDataManager dataManager = new ForecastDataManager("");
                        // Order matters here. The manager is initialized with the adjusted
                        // document, and the adjusted dates are written to the form. Only then are
                        // range and view updated and the data loaded.
                        dataManager.Initialize(document);
                        (document as UIUDOBean).LoadToForm(form);
                        dataManager.UpdateRangeAndView(document);

                        dataManager.LoadData(form, true, true);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Re-lays out header controls and the rows area for the current client size. The empty
        /// outer catch means any exception, such as from an item lookup, ends the layout silently.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;

                Item endDateLable = items.Item("EDateLbl");
                Item endDateTextBox = items.Item("EDateTbx");
                Item view = items.Item("ViewLbl");
                Item viewCombo = items.Item("ViewCmb");
                Item rectangle = items.Item("Rec");
                Item rows = items.Item("RowsMtx");
                Item ok = items.Item("1");
                Item cancel = items.Item("2");
                Item create = items.Item("CreateBtn");
                Item plusPic = items.Item("PlusPic");
                Item percValue = items.Item("PercTbx");
                Item percLabel = items.Item("PercLbl");
                Item minusPic = items.Item("MinusPic");
                Item code = items.Item("OCodeTbx");

                try
                {
                    form.Freeze(true);

                    // Fixed left positions are passed through FormTools.UpdateByFontSize with 10
                    // as the second argument. The plus icon shares its left with the view combo,
                    // and the percentage field, label and minus icon follow to its right.
                    endDateLable.Left = FormTools.UpdateByFontSize(200, 10);
                    endDateTextBox.Left = FormTools.UpdateByFontSize(295, 10);
                    view.Left = FormTools.UpdateByFontSize(400, 10);
                    viewCombo.Left = FormTools.UpdateByFontSize(460, 10);
                    plusPic.Left = FormTools.UpdateByFontSize(460, 10);
                    percValue.Left = FormTools.UpdateByFontSize(478, 10);
                    percLabel.Left = FormTools.UpdateByFontSize(516, 10);
                    minusPic.Left = FormTools.UpdateByFontSize(534, 10);

                    int width = form.ClientWidth;
                    int height = form.ClientHeight;
                    int verticalInterval = FormTools.UpdateByFontSize(11, 10);

                    // The vertical layout starts below the owner code text box: its bottom edge
                    // plus one scaled interval is the top of the rectangle.
                    int y = code.Top + code.Height;

                    rectangle.Left = 5;
                    rectangle.Top = y + verticalInterval;
                    rectangle.Width = width - 30;
                    // The rectangle takes the height left after its top, the OK button's height
                    // and a scaled margin. The matrix sits inside it 5 pixels in from every side.
                    // Example: a client width of 800 gives a rectangle 770 wide at left 5 and a
                    // matrix 760 wide at left 10.
                    rectangle.Height = height - rectangle.Top - ok.Height - FormTools.UpdateByFontSize(15, 10);

                    rows.Left = 10;
                    rows.Top = y + 5 + verticalInterval;
                    rows.Width = width - 40;
                    rows.Height = rectangle.Height - 10;

                    // The buttons go 15 pixels below the rectangle, and the create button is
                    // right-aligned to the rectangle's right edge.
                    int nextY = rectangle.Top + rectangle.Height + 15;
                    ok.Top = nextY;
                    cancel.Top = nextY;
                    create.Left = rectangle.Left + rectangle.Width - create.Width;
                    create.Top = nextY;
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(code);
                    Memory.ReleaseComObject(minusPic);
                    Memory.ReleaseComObject(percLabel);
                    Memory.ReleaseComObject(percValue);
                    Memory.ReleaseComObject(plusPic);
                    Memory.ReleaseComObject(create);
                    Memory.ReleaseComObject(cancel);
                    Memory.ReleaseComObject(ok);
                    Memory.ReleaseComObject(rows);
                    Memory.ReleaseComObject(rectangle);
                    Memory.ReleaseComObject(viewCombo);
                    Memory.ReleaseComObject(view);
                    Memory.ReleaseComObject(endDateTextBox);
                    Memory.ReleaseComObject(endDateLable);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reacts only to a changed value in one of the items listed by the constructor, and never
        /// in find mode.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && _validateItems.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)BoFormMode.fm_FIND_MODE)
            {

                Form form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IForecast document = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_Forecast);
                    (document as UIUDOBean).LoadFromForm(form);

                    // Date edits are normalized before reloading. Missing dates get defaults, an
                    // inverted range collapses to its start, and both dates are aligned to the
                    // view as in OnComboSelectAfter.
                    if (itemEvent.ItemUID == "SDateTbx" || itemEvent.ItemUID == "EDateTbx")
                    {
                        // A minimum, a maximum, or a value whose text starts with 1899-12-30
                        // counts as not entered. The start then defaults to today and the end to
                        // the last day of the current month.
                        if (document.U_StartDate == DateTime.MinValue || document.U_StartDate == DateTime.MaxValue || document.U_StartDate.ToString().Substring(0, 10) == "1899-12-30") document.U_StartDate = DateTime.Today;
                        if (document.U_EndDate == DateTime.MinValue || document.U_EndDate == DateTime.MaxValue || document.U_EndDate.ToString().Substring(0, 10) == "1899-12-30") document.U_EndDate = new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.DaysInMonth(DateTime.Today.Year, DateTime.Today.Month));

                        // Example: a start of 20 Mar with an end of 10 Mar gives an end of 20 Mar,
                        // which a monthly view then widens to 1 Mar through 31 Mar.
                        if (document.U_StartDate > document.U_EndDate) document.U_EndDate = document.U_StartDate;

                        if (document.U_View == ViewType.Monthly)
                        {
                            document.U_StartDate = new DateTime(document.U_StartDate.Year, document.U_StartDate.Month, 1);
                            document.U_EndDate = new DateTime(document.U_EndDate.Year, document.U_EndDate.Month, DateTime.DaysInMonth(document.U_EndDate.Year, document.U_EndDate.Month));
                        }
                        else if (document.U_View == ViewType.Weekly)
                        {
                            document.U_StartDate = GetStartWeek(document.U_StartDate);
                            document.U_EndDate = GetStartWeek(document.U_EndDate);

                            TimeSpan span = document.U_EndDate - document.U_StartDate;
                            if (span.Days < 7) document.U_EndDate = document.U_EndDate.AddDays(7);
                        }

                        ForecastDataManager dataManager = new ForecastDataManager("");
                        dataManager.Initialize(document);
                        (document as UIUDOBean).LoadToForm(form);
                        dataManager.UpdateRangeAndView(document);
                        dataManager.LoadData(form, true, true);
                    }
                    else (document as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors are shown to the user, and the finally still unfreezes and releases
                    // the form.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
        }
        /// <summary>
        /// Routes to this handler only events from forms of type DORBEFEN_Forecast.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            Boolean result = itemEvent.FormTypeEx == "DORBEFEN_Forecast";
            return result;
        }

        /// <summary>
        /// -1 means no selector session is pending; otherwise it holds the 0-based Rows index the
        /// DataSelector pick goes to. Being static, it is shared by all forecast forms.
        /// </summary>
        private static int DataSelectorRowNo = -1;
        /// <summary>
        /// Holds "Revision" or "Branch" while a session is pending and is empty otherwise;
        /// OnDataSelectionAfter compares against these exact strings.
        /// </summary>
        private static string DataSelectorType = "";

        /// <summary>
        /// Writes a branch id into one Rows entry and reloads the matrix from the data table. A row
        /// of -1 or one past the end is ignored, and the wrappers are still released.
        /// </summary>
        private void SetBranchId(Form form, int rowNo, string id)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            DataTable rows = tables.Item("Rows");
            SAPbouiCOM.DataRows dataRows = rows.Rows;
            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;
            try
            {
                if (rowNo == -1 || dataRows.Count <= rowNo) return;
                rows.SetValue("BranchCode", rowNo, id);
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }
        /// <summary>
        /// Works like SetBranchId but fills the revision code and name columns of one Rows entry.
        /// </summary>
        private void SetRevisionCode(Form form, int rowNo, string code, string name)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            DataTable rows = tables.Item("Rows");
            SAPbouiCOM.DataRows dataRows = rows.Rows;
            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;
            try
            {
                if (rowNo == -1 || dataRows.Count <= rowNo) return;
                rows.SetValue("RevCode", rowNo, code);
                rows.SetValue("RevName", rowNo, name);
                matrix.LoadFromDataSourceEx(false);
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }
        /// <summary>
        /// Returns the item code of a 0-based row after flushing matrix edits to the Rows table, or
        /// an empty string for -1 or an index past the end.
        /// </summary>
        private string GetItemCode(Form form, int rowNo)
        {
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            DataTable rows = tables.Item("Rows");
            SAPbouiCOM.DataRows dataRows = rows.Rows;
            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;

            try
            {
                matrix.FlushToDataSource();
                if (rowNo == -1 || dataRows.Count <= rowNo) return "";
                return rows.GetValue("ItemCode", rowNo);
            }
            finally
            {
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
            }
        }
        /// <summary>
        /// Returns the Monday on or before the date, with the time removed. offset counts days
        /// since Monday: Sunday gives (7 + (0 - 1)) % 7 = 6, Wednesday gives 2 and Monday gives 0.
        /// Adding 7 keeps the Sunday case non-negative before the modulo.
        /// </summary>
        private DateTime GetStartWeek(DateTime date)
        {
            int offset = (7 + (date.DayOfWeek - DayOfWeek.Monday)) % 7;
            return date.AddDays(-1 * offset).Date;
        }
        /// <summary>
        /// Writes a choose-from-list pick into a 0-based Rows entry. Only the item and warehouse
        /// lists set a code; for any other id, including branches, the code stays empty and the
        /// method returns before touching the form.
        /// </summary>
        private void HandleChooseFromList(Form form, DataTable cflData, string cflId, int rowNo)
        {
            string itemCode = "";
            string itemName = "";

            if (cflId == "CFL_Items")
            {
                itemCode = cflData.GetValue("ItemCode", 0).ToString();
                itemName = cflData.GetValue("ItemName", 0).ToString();
            }
            else if (cflId == "CFL_Warehouses")
            {
                itemCode = cflData.GetValue("WhsCode", 0).ToString();
            }
            if (string.IsNullOrEmpty(itemCode)) return;

            Items items = form.Items;
            Item item = items.Item("RowsMtx");
            Matrix matrix = item.Specific as Matrix;
            DataSource source = form.DataSources;
            DataTables tables = source.DataTables;
            DataTable rows = tables.Item("Rows");
            SAPbouiCOM.DataRows dataRows = rows.Rows;
            try
            {
                // Flushing first keeps edits typed into other cells from being lost when the
                // matrix is reloaded from the table below.
                matrix.FlushToDataSource();
                if (rowNo >= 0 && rowNo < dataRows.Count)
                {
                    if (cflId == "CFL_Items")
                    {
                        rows.SetValue("ItemCode", rowNo, itemCode);
                        rows.SetValue("ItemName", rowNo, itemName);

                        // Picking an item also fills its default active revision; with none, the
                        // code and name are set to empty strings.
                        rows.SetValue("RevCode", rowNo, GetDefaultRevision(itemCode));
                        rows.SetValue("RevName", rowNo, GetDefaultRevisionName(itemCode));

                        // The warehouse column takes the DfltWH value of the chosen item from the
                        // selection.
                        rows.SetValue("WhsCode", rowNo, cflData.GetValue("DfltWH", 0).ToString());

                        // Editing the last row appends one empty row and numbers it 1-based.
                        // Example: with 3 rows and row index 2 edited, a fourth row is added and
                        // its RowNo becomes 4.
                        if (rowNo == (dataRows.Count - 1))
                        {
                            dataRows.Add(1);
                            rows.SetValue("RowNo", dataRows.Count - 1, dataRows.Count);
                        }
                    }
                    else if (cflId == "CFL_Warehouses")
                    {
                        rows.SetValue("WhsCode", rowNo, itemCode);
                        
                        if (rowNo == (dataRows.Count - 1))
                        {
                            dataRows.Add(1);
                            rows.SetValue("RowNo", dataRows.Count - 1, dataRows.Count);
                        }
                    }

                    matrix.LoadFromDataSourceEx(false);
                    // Only OK mode is moved to update mode; add mode stays as it is.
                    if (form.Mode == BoFormMode.fm_OK_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(source);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        private string GetDefaultRevision(string itemCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_IDT1";
            queryManager.SetSimpleResultFields(new string[] { "U_Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ParentItemCode", "U_Default", "U_Status" });
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", itemCode, "Y", "ACT"))
            {
                if (recordset.RecordCount == 0) return "";
                return recordset.Fields.Item("U_Code").Value.ToString();
            }
        }
        /// <summary>
        /// Same lookup as GetDefaultRevision but returns U_Description. It runs a second query, so
        /// the code and the name come from separate reads.
        /// </summary>
        private string GetDefaultRevisionName(string itemCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_IDT1";
            queryManager.SetSimpleResultFields(new string[] { "U_Description" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ParentItemCode", "U_Default", "U_Status" });
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", itemCode, "Y", "ACT"))
            {
                if (recordset.RecordCount == 0) return "";
                return recordset.Fields.Item("U_Description").Value.ToString();
            }
        }
        private string GetItemDetailsId(string itemCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "@DORBEFEN_OIDT";
            queryManager.SetSimpleResultFields(new string[] { "Code" });
            queryManager.SetSimpleWhereFields(new string[] { "U_ItemCode" });
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", itemCode))
            {
                if (recordset.RecordCount == 0) return "";
                return recordset.Fields.Item("Code").Value.ToString();
            }
        }
        /// <summary>
        /// Maps a USER_CODE to its USERID in OUSR, or returns an empty string when no user matches.
        /// </summary>
        private string GetUserId(string userCode)
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "OUSR";
            queryManager.SetSimpleResultFields(new string[] { "USERID" });
            queryManager.SetSimpleWhereFields(new string[] { "USER_CODE" });
            using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", userCode))
            {
                if (recordset.RecordCount == 0) return "";
                return recordset.Fields.Item("USERID").Value.ToString();
            }
        }
    }
}
