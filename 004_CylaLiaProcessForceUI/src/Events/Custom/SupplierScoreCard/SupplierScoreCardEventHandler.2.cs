/*
 * Handles the item events of the supplier score card form, whose type is "DORBEFEN_SupplierSC",
 * and keeps the form's layout, business partner fields, score grids and attachment list in step
 * with user actions. HandleEvent admits only that form type; the other overrides then react to
 * load, resize, choose-from-list, button presses and double clicks. Most handlers follow one
 * pattern: build a supplier score card document from the factory, fill it from the form, change
 * it, and write it back with LoadToForm. The isInitResizing flag is shared between load and resize
 * so the first resize after loading skips the notes box sizing. IsFileDialogDisplayed, a static on
 * SupplierScoreCardForm, carries state from the double-click before handler to the after handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Other.SupplierScoreCard;
using CylaLia.ProcessForce.API.Queries.SupplierScoreCard;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.SupplierScoreCard;

using SAPbouiCOM;

using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.SupplierScoreCard
{
    /// <summary>
    /// Event handler for Supplier Score Card form.
    /// </summary>
    [EnableEvent("DORBEFEN_SupplierSC")]
    internal class SupplierScoreCardEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SupplierScoreCardEventHandler"/> class.
        /// </summary>
        public SupplierScoreCardEventHandler()
        {
            // The flag starts true so that the first resize event, which arrives before any user
            // resize, does not size the notes box.
            this.isInitResizing = true;
            // Names the attachment matrix as the one control listed for validation; the list is a
            // field of the base event class.
            this.validatingControls = new List<string>();
            this.validatingControls.Add("SSCAttMtx");

            // Builds the resizer once per handler instance, so every form of this type shares the
            // same resize description.
            this.InitializeFormResizeInfo();
        }

        /// <summary>
        /// Inits form resize info.
        /// </summary>
        public void InitializeFormResizeInfo()
        {
            // The list is created empty with capacity 1 and no entries are added, so the resizer
            // gets no per-item resize rules from this code.
            List<IItemResizeInfo> itemResizeInfoList = new List<IItemResizeInfo>(1);
            // The layout file is found relative to the process working directory, so the resizer
            // depends on the add-on being started from its install folder.
            this.formresizer = new FormResizeInfo(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\SupplierScoreCard\\DORBEFEN_SupplierScoreCardForm.xml", itemResizeInfoList);
        }

        /// <summary>
        /// This method handle an event.
        /// </summary>
        /// <param name="itemEvent">Event information.</param>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returning true only for this form type keeps the event overrides below from running
            // for other forms.
            return itemEvent.FormTypeEx == "DORBEFEN_SupplierSC";
        }

        /// <summary>
        /// This method handle an event of form load after.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The outer catch only rethrows, so any error other than one from reading the form
            // size still reaches the caller.
            try
            {
                try
                {
                    // Height and width are read separately from the same form XML file, using the
                    // form id prefix to find the form entry.
                    var height = RectangleResizer.GetDefaultHeight(Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml"), "DORBEFEN_SupplierSC_");
                    var width = RectangleResizer.GetDefaultWidth(Path.Combine(System.Environment.CurrentDirectory, @"UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml"), "DORBEFEN_SupplierSC_");
                    // A zero in either dimension is treated as a failed read, so the whole size
                    // falls back to the default of 490 by 750 rather than mixing a read value with
                    // a default.
                    if (height == 0 || width == 0)
                    {
                        this.resizer = new RectangleResizer(490, 750);
                    }
                    else
                    {
                        this.resizer = new RectangleResizer(height, width);
                    }
                }
                catch
                {
                    // Any exception while reading the XML, for example a missing file, gives the
                    // same 490 by 750 default as a zero reading.
                    this.resizer = new RectangleResizer(490, 750);
                }

                // Set again on every load so the next resize event, the one that follows loading,
                // skips the notes sizing block below.
                this.isInitResizing = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This method handle an event of form resize after.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The outer catch only rethrows; only failures of the resizer call itself are
            // swallowed further down.
            try
            {
                // The form is taken from the event first and may be replaced by the lookup below;
                // the finally releases whichever object the variable holds at that point.
                Form form = itemEvent.CurrentForm;

                // Notes sizing runs only on the after-action event and only once the initial
                // resize has passed, that is from the second resize after a load onward.
                if (!itemEvent.BeforeAction && !(this.isInitResizing == true))
                {
                    // NotesTbx must exist on the form, or Item throws and the exception propagates
                    // out of this handler.
                    var notes = form.Items.Item("NotesTbx");

                    // Up to a form height of 602 or a width of 872, the notes box stays at its
                    // minimum of 272 high and 760 wide. Above that it grows with the form, for
                    // example a form height of 700 gives a box height of 370.
                    notes.Height = form.Height > 602 ? form.Height - 330 : 272;
                    // Width follows the same rule as height with its own numbers: a form 1000 wide
                    // gives a box 888 wide, while any width up to 872 leaves it at 760.
                    notes.Width = form.Width > 872 ? form.Width - 112 : 760;
                }

                try
                {
                    // Cleared on every call, before and after action alike, so the notes sizing is
                    // skipped for only one resize event after each load.
                    this.isInitResizing = false;

                    // The form type is checked again here although HandleEvent already limits
                    // events to this type.
                    if (itemEvent.FormTypeEx == "DORBEFEN_SupplierSC")
                    {
                        // The form is looked up again by its unique id through the application.
                        form = this.application.Forms.Item(itemEvent.FormUID);
                        try
                        {
                            // Hidden forms are not resized; VisibleEx errors and resizer errors
                            // are both caught and ignored so a layout failure never stops the
                            // event.
                            if (form.VisibleEx)
                            {
                                // Passed by reference because the resizer's signature takes the
                                // form that way.
                                this.formresizer.Resize(ref form);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                finally
                {
                    // Released in finally so the COM reference is freed even when the notes sizing
                    // above throws.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This method handle an event of choose from list after.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Errors here are registered through ExceptionHandler and not rethrown, unlike the
            // other handlers in this class.
            try
            {
                // Only the business partner list CFL_BpNamDs with at least one chosen row is
                // handled; other lists and cancelled choices fall through with no effect.
                ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                if (chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0 && chooseFromListEvent.ChooseFromListUID == "CFL_BpNamDs")
                {
                    // Form is released in the finally below, after the grids have been refreshed.
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // The document is created empty and then filled from the form, so the
                        // edits below start from what the user currently sees.
                        ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;

                        (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // In find mode the partner fields are not filled, but the document is
                        // still written back and the grids still refreshed.
                        if (form.Mode != BoFormMode.fm_FIND_MODE)
                        {
                            // Only the first chosen row, index 0, is used; with several rows
                            // chosen the others are ignored.
                            supplierScoreCard.U_BpCode = chooseFromListEvent.SelectedObjects.GetValue("CardCode", 0).ToString();
                            // The name goes to the DS_BpName property, while the code goes to the
                            // U_BpCode field.
                            supplierScoreCard.DS_BpName = chooseFromListEvent.SelectedObjects.GetValue("CardName", 0).ToString();
                        }

                        (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // Any mode other than add, find mode included, is switched to update, so
                        // the form reports a pending change after a partner is chosen.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                        // The grids are rebuilt after the new code is on the form, since the query
                        // method reads the code from the bpcEdt field.
                        ExecuteSummaryAndDetailsQueries(form);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception ex)
            {
                // Passes true and the exception object to the handler along with the message.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This method executes summary and details queries.
        /// </summary>
        /// <param name="oForm">Current form.</param>
        public static void ExecuteSummaryAndDetailsQueries(Form oForm)
        {
            // Declared outside the try so the finally can release whichever COM objects were
            // obtained before any failure.
            Grid Grid0 = null;
            Grid Grid1 = null;
            EditText oEditText = null;
            SAPbouiCOM.DataTable oDataTable = null;
            CommonSetting commonSetting = null;

            try
            {
                // The form is frozen while the two grids are rebuilt; the finally always unfreezes
                // it, even when a query fails.
                oForm.Freeze(true);

                // Grid0 holds the summary and Grid1 the details; Grid1 is filled first because the
                // summary is computed from its values.
                Grid0 = (Grid)oForm.Items.Item("SSCsmM").Specific;
                Grid1 = (Grid)oForm.Items.Item("SSCdtM").Specific;
                oEditText = (EditText)oForm.Items.Item("bpcEdt").Specific;
                // The business partner code is read from the form field rather than from the
                // document, so it reflects the value just written by the choose-from-list handler.
                string bpCode = oEditText.Value.ToString();
                // The document is loaded here with a second argument of true, unlike the other
                // handlers, and supplies the day limits and quantity tolerances.
                ISupplierScoreCard scoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;
                (scoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm, true);

                double completed;
                double inspected;
                double reject;
                double onTime;
                double early;
                double late;
                double equalQty;
                double underQty;
                // Only overQty is initialised, but all nine weights are assigned from the query
                // before any of them is read.
                double overQty = 0;
                int earlyDays = scoreCard.U_NoOfDaysEarly;
                int lateDays = scoreCard.U_NoOfDaysLate;
                // Tolerances are held as percentages and turned into fractions here, for example a
                // U_QuantityUnder of 5 gives 0.05.
                double underDelQty = scoreCard.U_QuantityUnder / 100d;
                double overDelQty = scoreCard.U_QuantityOver / 100d;

                // Execute query for configuration values (U_SSCCmpl, U_SSCFQCT, U_SSCRet, U_SSCOnTime, U_SSCEarly, U_SSCLate, U_SSCEqQt, U_SSCUdQt, U_SSCOvQt)
                var query = new QueryManager();
                // The nine score weights come from the add-on configuration table, not from the
                // score card document.
                query.SimpleTableName = "@DORBEFEN_CONFIG";
                query.SetSimpleResultFields("U_SSCCmpl", "U_SSCFQCT", "U_SSCRet", "U_SSCOnTime", "U_SSCEarly", "U_SSCLate", "U_SSCEqQt", "U_SSCUdQt", "U_SSCOvQt");
                // The recordset is disposed by the using block once the nine values are copied
                // out.
                using (var val = query.ExecuteSimpleParameters(""))
                {
                    // Each field is cast straight to double, so a field of another type or a
                    // missing field throws and aborts the refresh.
                    completed = (double)val.Fields.Item("U_SSCCmpl").Value;
                    inspected = (double)val.Fields.Item("U_SSCFQCT").Value;
                    reject = (double)val.Fields.Item("U_SSCRet").Value;
                    onTime = (double)val.Fields.Item("U_SSCOnTime").Value;
                    early = (double)val.Fields.Item("U_SSCEarly").Value;
                    late = (double)val.Fields.Item("U_SSCLate").Value;
                    equalQty = (double)val.Fields.Item("U_SSCEqQt").Value;
                    underQty = (double)val.Fields.Item("U_SSCUdQt").Value;
                    overQty = (double)val.Fields.Item("U_SSCOvQt").Value;
                }

                var queryMgr = new SupplierScoreCardQueries();
                // The details SQL is built from the partner code, the nine weights, the day limits
                // and the fraction tolerances.
                string strDetails = queryMgr.GetSSCDetailsQueryString(bpCode, completed, inspected, reject, onTime, early, late, equalQty, underQty, overQty, earlyDays, lateDays, underDelQty, overDelQty);
                // ExecuteQuery replaces the grid's data table with the query result, which the
                // sums below read back.
                Grid1.DataTable.ExecuteQuery(strDetails);
                commonSetting = Grid1.CommonSetting;
                // Grid rows 1, 5 and 9 get the same background color; in the sums below data table
                // rows 0, 4 and 8 are the ones skipped.
                commonSetting.SetRowBackColor(1, 176224230);
                commonSetting.SetRowBackColor(5, 176224230);
                commonSetting.SetRowBackColor(9, 176224230);
                // The CommonSetting object is released before the variable is reused for Grid0.
                Marshal.ReleaseComObject(commonSetting);

                // Captions are set by position, so the details query must return at least nine
                // columns in this order.
                Grid1.Columns.Item(0).TitleObject.Caption = "Score Card";
                // The unique ids are captured because DataTable.GetValue below addresses columns
                // by id.
                string SCardColID = Grid1.Columns.Item(0).UniqueID;
                Grid1.Columns.Item(1).TitleObject.Caption = "Month to Date";
                string MonthToDateColID = Grid1.Columns.Item(1).UniqueID;
                Grid1.Columns.Item(2).TitleObject.Caption = "Weighted Value";
                string MonthToDateCweightColID = Grid1.Columns.Item(2).UniqueID;
                Grid1.Columns.Item(3).TitleObject.Caption = "Previous Month";
                string PreviousMonthColID = Grid1.Columns.Item(3).UniqueID;
                Grid1.Columns.Item(4).TitleObject.Caption = "Weighted Value";
                string PreviousMonthCweightColID = Grid1.Columns.Item(4).UniqueID;
                Grid1.Columns.Item(5).TitleObject.Caption = "Year to Date";
                string YearToDateColID = Grid1.Columns.Item(5).UniqueID;
                Grid1.Columns.Item(6).TitleObject.Caption = "Weighted Value";
                string YearToDateCweightColID = Grid1.Columns.Item(6).UniqueID;
                Grid1.Columns.Item(7).TitleObject.Caption = "Previous Year";
                string PreviousYearColID = Grid1.Columns.Item(7).UniqueID;
                Grid1.Columns.Item(8).TitleObject.Caption = "Weighted Value";
                string PreviousYearCweightColID = Grid1.Columns.Item(8).UniqueID;

                // Each group total adds three configuration weights, e.g. weights 40, 30 and 30
                // give 100; grandTotal is the sum of all nine.
                double mtdTotal = completed + inspected + reject;
                double ytdTotal = onTime + early + late;
                double pyTotal = equalQty + underQty + overQty;
                double grandTotal = mtdTotal + ytdTotal + pyTotal;
                // The data table read here is the one just filled by the details query.
                oDataTable = Grid1.DataTable;

                // Sums data table rows 1 to 3 of the month-to-date weighted column, e.g. values
                // 12, 8 and 5 give 25; the query must return at least twelve rows for these reads.
                double monthToDateWeight1 = Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 1)) + Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 2)) + Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 3));
                // The second group takes rows 5 to 7, skipping row 4 between the groups.
                double monthToDateWeight2 = Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 5)) + Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 6)) + Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 7));
                // The third group takes rows 9 to 11, skipping row 8.
                double monthToDateWeight3 = Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 9)) + Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 10)) + Convert.ToDouble(oDataTable.GetValue(MonthToDateCweightColID, 11));
                // The period total adds the three group sums, e.g. 25, 20 and 15 give 60.
                double monthToDateWeightTotal = monthToDateWeight1 + monthToDateWeight2 + monthToDateWeight3;

                // Same three row ranges as the month-to-date sums, read from the previous month
                // weighted column.
                double previousMonthWeight1 = Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 1)) + Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 2)) + Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 3));
                double previousMonthWeight2 = Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 5)) + Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 6)) + Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 7));
                double previousMonthWeight3 = Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 9)) + Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 10)) + Convert.ToDouble(oDataTable.GetValue(PreviousMonthCweightColID, 11));
                double previousMonthWeightTotal = previousMonthWeight1 + previousMonthWeight2 + previousMonthWeight3;

                // Same three row ranges, read from the year-to-date weighted column.
                double yearToDateWeight1 = Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 1)) + Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 2)) + Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 3));
                double yearToDateWeight2 = Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 5)) + Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 6)) + Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 7));
                double yearToDateWeight3 = Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 9)) + Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 10)) + Convert.ToDouble(oDataTable.GetValue(YearToDateCweightColID, 11));
                double yearToDateWeightTotal = yearToDateWeight1 + yearToDateWeight2 + yearToDateWeight3;

                // Same three row ranges, read from the previous year weighted column.
                double previousYearWeight1 = Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 1)) + Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 2)) + Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 3));
                double previousYearWeight2 = Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 5)) + Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 6)) + Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 7));
                double previousYearWeight3 = Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 9)) + Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 10)) + Convert.ToDouble(oDataTable.GetValue(PreviousYearCweightColID, 11));
                double previousYearWeightTotal = previousYearWeight1 + previousYearWeight2 + previousYearWeight3;

                // The summary query gets each group's configured total followed by that group's
                // four period sums, after the grand total and the four period totals.
                string strSummary = new SupplierScoreCardQueries().GetSSCSummaryQueryString(
                    grandTotal,
                    monthToDateWeightTotal,
                    previousMonthWeightTotal,
                    yearToDateWeightTotal,
                    previousYearWeightTotal,
                    mtdTotal,
                    monthToDateWeight1,
                    previousMonthWeight1,
                    yearToDateWeight1,
                    previousYearWeight1,
                    ytdTotal,
                    monthToDateWeight2,
                    previousMonthWeight2,
                    yearToDateWeight2,
                    previousYearWeight2,
                    pyTotal,
                    monthToDateWeight3,
                    previousMonthWeight3,
                    yearToDateWeight3,
                    previousYearWeight3);
                // Runs only after every details value has been read, since the summary values come
                // from the details grid.
                Grid0.DataTable.ExecuteQuery(strSummary);
                commonSetting = Grid0.CommonSetting;
                // Only the first summary row gets the background color.
                commonSetting.SetRowBackColor(1, 176224230);
                Marshal.ReleaseComObject(commonSetting);
                // Columns are resized after both grids are filled so the widths fit the new values
                // and captions.
                Grid1.AutoResizeColumns();
                Grid0.AutoResizeColumns();
            }
            finally
            {
                // Unfrozen before the releases so the form is redrawn even if a release fails.
                oForm.Freeze(false);
                // The grids, edit field, data table and last CommonSetting are released together,
                // whether or not the refresh succeeded.
                Memory.ReleaseComObject(new object[]
                {
                    commonSetting,
                    oEditText,
                    Grid1,
                    Grid0,
                    oDataTable
                });
            }
        }

        /// <summary>
        /// This method handle an event of item pressed before.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Each branch handles one attachment button; other items pass through, and errors are
            // rethrown.
            try
            {
                // The browse button double-clicks a path cell, which runs the double-click
                // handlers below for that cell.
                if (itemEvent.ItemUID == "attBrwBtn")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        ISupplierScoreCard scoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;
                        (scoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The matrix is released in its own finally, before the form.
                        Matrix attMatrix = (form.Items.Item("SSCAttMtx")).Specific as Matrix;
                        try
                        {
                            // The row number equals the attachment count, e.g. with 3 attachments
                            // cell focus goes to row 3 of column 5.
                            attMatrix.SetCellFocus(scoreCard.Attachments.Count, 5);
                            attMatrix.Columns.Item(5).Cells.Item(scoreCard.Attachments.Count).Click(BoCellClickType.ct_Double, 0);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(attMatrix);
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (itemEvent.ItemUID == "attDspBtn")
                {
                    // The display button opens the selected attachment by a single click on its
                    // column 5 cell.
                    Form form = itemEvent.CurrentForm;

                    try
                    {
                        ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;

                        (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        int selRow = this.GetSelectedRow(form, "SSCAttMtx");
                        // Nothing happens when no row is selected (-1) or when the selected row
                        // lies beyond the document's attachments.
                        if (selRow != -1 && selRow - 1 < supplierScoreCard.Attachments.Count)
                        {
                            supplierScoreCard.Attachments.SetCurrentLine(selRow - 1);
                            // Rows with an empty full path are skipped, so there is nothing to
                            // click for them.
                            if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_FullPath))
                            {
                                Matrix attMatrix = (form.Items.Item("SSCAttMtx")).Specific as Matrix;
                                try
                                {
                                    attMatrix.Columns.Item(5).Cells.Item(selRow).Click(BoCellClickType.ct_Regular, 0);
                                }
                                finally
                                {
                                    Memory.ReleaseComObject(attMatrix);
                                }
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(form);
                    }
                }
                else if (itemEvent.ItemUID == "attDelBtn")
                {
                    // The delete button removes the selected attachment line from the document and
                    // writes the list back to the form.
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Frozen so removing the row and reloading the form draw once; the finally
                        // unfreezes it.
                        form.Freeze(true);
                        ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;

                        var uiScoreCard = (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean);
                        uiScoreCard.LoadFromForm(form);
                        int selRow = this.GetSelectedRow(form, "SSCAttMtx");
                        // The same row checks as the display button: a selection must exist and
                        // map to an existing attachment line.
                        if (selRow != -1 && selRow - 1 < supplierScoreCard.Attachments.Count)
                        {
                            supplierScoreCard.Attachments.SetCurrentLine(selRow - 1);
                            // This branch tests U_Path, while the display and double-click
                            // branches test U_FullPath.
                            if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_Path))
                            {
                                // Deletes by zero-based position, one less than the matrix row.
                                supplierScoreCard.Attachments.DelRowAtPos(selRow - 1);
                                uiScoreCard.LoadToForm(form);
                            }
                        }

                        // Set to update mode even when no row was selected or nothing was deleted.
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This method handle an event of item pressed after.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Every item press after action goes to SwitchPanel, which reacts only to the four
                // tab items.
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This method handle an event of double click before.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only double clicks in the attachment matrix path column are handled.
                if (itemEvent.ItemUID == "SSCAttMtx" && itemEvent.ColUID == "fpathCol")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;

                        (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The event row is 1-based, so one is subtracted to reach the attachment
                        // line.
                        supplierScoreCard.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        // A row that already has a path is written back to the form; an empty one
                        // sets the flag read by the after handler.
                        if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_FullPath))
                        {
                            (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                        else
                        {
                            // Static flag, so it is shared across all instances of the form until
                            // the after handler clears it.
                            SupplierScoreCardForm.IsFileDialogDisplayed = true;
                        }
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This method handle an event of double click after.
        /// </summary>
        /// <param name="FormUID">Unique identifier of the form.</param>
        /// <param name="itemEvent">Event information.</param>
        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "SSCAttMtx" && itemEvent.ColUID == "fpathCol")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ISupplierScoreCard supplierScoreCard = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForce_SupplierScorecard) as ISupplierScoreCard;

                        (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The flag is set only when the before handler found an empty path on this
                        // row.
                        if (SupplierScoreCardForm.IsFileDialogDisplayed)
                        {
                            // Cleared first so the next double click starts without it.
                            SupplierScoreCardForm.IsFileDialogDisplayed = false;
                            supplierScoreCard.Attachments.SetCurrentLine(itemEvent.Row - 1);
                            if (!string.IsNullOrEmpty(supplierScoreCard.Attachments.U_FullPath))
                            {
                                // The path is cleared and set back to the same value, so its
                                // content ends unchanged but its setter runs twice.
                                var oldValue = supplierScoreCard.Attachments.U_FullPath;
                                supplierScoreCard.Attachments.U_FullPath = string.Empty;
                                supplierScoreCard.Attachments.U_FullPath = oldValue;
                                // The form is put in update mode only when the row now has a path.
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else
                        {
                            // Without the flag the row is only made current before the document is
                            // written back.
                            supplierScoreCard.Attachments.SetCurrentLine(itemEvent.Row - 1);
                        }

                        (supplierScoreCard as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);
                    }
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Maps tab_0 to tab_3 to pane levels 1 to 4; any other item leaves the pane unchanged.
        /// </summary>
        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The form is looked up by its unique id and is not released in this method.
                Form form = this.GetApplication().Forms.Item(itemEvent.FormUID);
                if (itemEvent.ItemUID == "tab_0")
                {
                    try
                    {
                        // Frozen during the pane change and unfrozen in finally even if setting
                        // the level fails.
                        form.Freeze(true);
                        form.PaneLevel = 1;
                    }
                    catch (Exception ex)
                    {
                        // Rethrown to the outer catch, which shows the message on the status bar
                        // instead of passing the error on.
                        throw ex;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "tab_1")
                {
                    try
                    {
                        // Same freeze, set and unfreeze pattern as tab_0, for pane level 2.
                        form.Freeze(true);
                        form.PaneLevel = 2;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "tab_2")
                {
                    try
                    {
                        // Same pattern for pane level 3.
                        form.Freeze(true);
                        form.PaneLevel = 3;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "tab_3")
                {
                    try
                    {
                        // Same pattern for pane level 4.
                        form.Freeze(true);
                        form.PaneLevel = 4;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors end here: a long error message on the status bar, and the item press
                // still completes.
                application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Long, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Returns the 1-based number of the first selected row of the named matrix, or -1.
        /// </summary>
        private int GetSelectedRow(SAPbouiCOM.Form form, string matrixUid)
        {
            Matrix matrix = form.Items.Item(matrixUid).Specific as Matrix;

            int selectedRow = -1;
            // The scan stops at the first selected row, so with several selected the lowest one
            // wins; an empty matrix gives -1.
            for (int rowCount = 1; rowCount <= matrix.RowCount; rowCount++)
            {
                if (matrix.IsRowSelected(rowCount))
                {
                    selectedRow = rowCount;
                    break;
                }
            }

            // The matrix is released before returning; an exception inside the loop would skip
            // this release.
            Memory.ReleaseComObject(matrix);
            return selectedRow;
        }
    }
}
