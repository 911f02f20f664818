/*
 * Drives the capacity calendar form: it keeps the resource and period matrices in step with a
 * calendar document, generates new periods from date, time, weekday and availability controls, and
 * shows sorted continuous periods with CSV export and a chart. Most handlers build a fresh
 * ICapacityCalendar through UdoFactoryClass, fill it with LoadFromForm, change it and write it
 * back with LoadToForm, so the form stays the single holder of state between events. Tab presses
 * always pass through SwitchPanel before any button logic in OnItemPressedAfter, which sets the
 * pane and clears the continuous-periods table that the continuous tab then refills. Two flags,
 * set at construction, load and close, make the first resize and the first status change after
 * them skip their usual work.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar
{
    /// <summary>
    /// Handles item and menu events of the form type checked in HandleEvent; one instance keeps the
    /// resizer and initialization flags across events.
    /// </summary>
    [EnableEvent("DORBEFEN_CapCalendar")]
    class CapacityCalendarEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Items whose validate event, when ItemChanged is set, makes OnValidateAfter reload the
        /// calendar from the form and write it back.
        /// </summary>
        private List<string> itemsToValidate;
        /// <summary>
        /// Item UIDs of the seven weekday check boxes; a press on any of them makes
        /// OnItemPressedAfter re-evaluate whether the separate-creation box may be enabled.
        /// </summary>
        private List<string> weekdayCheckBoxes;
        /// <summary>
        /// Created in OnFormLoadAfter and used by OnFormResizeAfter, so a resize handled before any
        /// form load would find it null.
        /// </summary>
        private RectangleResizer rectangleResizer;
        /// <summary>
        /// True means the next resize event is skipped; OnFormLoadAfter sets it and
        /// OnFormResizeAfter clears it after every resize event.
        /// </summary>
        private bool isFormResizedForInitialization;
        /// <summary>
        /// True means the next status change for menu 1282 leaves the period controls as they are;
        /// set at construction and on form close, cleared by every OnFormStatusChanged call.
        /// </summary>
        private bool isFormModeChangedForInitialization;

        /// <summary>
        /// Both flags start true so the first resize and the first status change seen by this
        /// instance skip their work, as after a form load or close.
        /// </summary>
        public CapacityCalendarEventHandler()
        {
            isFormResizedForInitialization = true;
            isFormModeChangedForInitialization = true;

            itemsToValidate = new List<string>();
            itemsToValidate.Add("cclCodBox");
            itemsToValidate.Add("cclRscMtx");
            itemsToValidate.Add("cclPrdMtx");

            weekdayCheckBoxes = new List<string>();
            weekdayCheckBoxes.Add("dprMonCbx");
            weekdayCheckBoxes.Add("dprTueCbx");
            weekdayCheckBoxes.Add("dprWedCbx");
            weekdayCheckBoxes.Add("dprThuCbx");
            weekdayCheckBoxes.Add("dprFriCbx");
            weekdayCheckBoxes.Add("dprSatCbx");
            weekdayCheckBoxes.Add("dprSunCbx");
        }

        /// <summary>
        /// Uses the "Load" user data source as a countdown: while it holds a positive number each
        /// matrix load event is cancelled and the number drops by one. With "2" the next two loads
        /// are cancelled and the third runs. A value that does not convert to an integer, or a
        /// missing data source, is swallowed and the load proceeds.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Picks which choose-from-list the resource code and name columns open before the picker
        /// is shown.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            if (itemEvent.ColUID == "rscCodCol" || itemEvent.ColUID == "rscNamCol")
            {
                // The calendar is loaded only to count its resource lines; nothing is written
                // back.
                ICapacityCalendar cc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                cc.LoadFromForm(form);

                SAPbouiCOM.Matrix mtx = form.Items.Item("cclRscMtx").Specific as SAPbouiCOM.Matrix;
                SAPbouiCOM.Column oRscCodeCol = mtx.Columns.Item("rscCodCol");
                SAPbouiCOM.Column oRscNameCol = mtx.Columns.Item("rscNamCol");

                // When the clicked row number equals the count of resource lines, the multi-select
                // lists are used, otherwise the single-select ones; with three lines, clicking row
                // 3 opens the multi lists and rows 1 and 2 the single ones.
                if (itemEvent.Row == cc.Resources.Count)
                {
                    oRscCodeCol.ChooseFromListUID = "CFL_RSC_CODE_MULTI";
                    oRscNameCol.ChooseFromListUID = "CFL_RSC_NAME_MULTI";
                }
                else
                {
                    oRscCodeCol.ChooseFromListUID = "CFL_RSC_CODE";
                    oRscNameCol.ChooseFromListUID = "CFL_RSC_NAME";
                }

                // Both columns return U_RscCode and U_RscName from the chosen rows, which
                // OnChooseFromListAfter then reads as U_RscCode.
                oRscCodeCol.ChooseFromListAlias = "U_RscCode";
                oRscNameCol.ChooseFromListAlias = "U_RscName";
            }
        }

        /// <summary>
        /// Handles every button, tab and check box press after the fact; SwitchPanel runs first so
        /// a tab press has already changed the pane and cleared the continuous table before the
        /// branches below act.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            SwitchPanel(ref itemEvent);

            if (itemEvent.ItemUID == "prdCrtBtn")
            {
                // The form is fetched again from the application by FormUID rather than taken from
                // the event.
                CreateNewPeriods(ConnectionHolder.Application.Forms.Item(FormUID));
            }
            else if (itemEvent.ItemUID == "prdClrBtn")
            {
                ResetPeriodControlsDataSources(ConnectionHolder.Application.Forms.Item(FormUID), true, true);
            }
            else if (weekdayCheckBoxes.Contains(itemEvent.ItemUID))
            {
                // Separate creation only makes sense when all seven days are ticked; with fewer,
                // its box is disabled and its data source forced to "N" so a stale "Y" cannot
                // reach CreateNewPeriods.
                if (GetDaysSelection(form) != DaysSelection.All)
                {
                    form.Items.Item("dprSepCbx").Enabled = false;
                    form.DataSources.UserDataSources.Item("PrdSepDs").ValueEx = "N";
                }
                else
                {
                    form.Items.Item("dprSepCbx").Enabled = true;
                }
            }
            else if (itemEvent.ItemUID == "cclConTab")
            {

                // Continuous periods are built only in OK, Add or Update mode; in any other mode
                // the status bar is just cleared.
                if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    try
                    {
                        // Freezing stops the matrix from repainting per row while the table is
                        // rebuilt; the finally block always unfreezes it.
                        form.Freeze(true);

                        ICapacityCalendar cc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                        cc.LoadFromForm(ConnectionHolder.Application.Forms.Item(FormUID));

                        // CapacityCalendarSorter turns the loaded calendar into the ordered list
                        // of periods shown here, each with start, end and availability.
                        CapacityCalendarSorter ccs = new CapacityCalendarSorter(cc);
                        List<CapacityCalendarPeriod> periods = ccs.GetSortedPeriods();

                        SAPbouiCOM.Matrix mtx = form.Items.Item("cclConMtx").Specific as SAPbouiCOM.Matrix;
                        SAPbouiCOM.DataTable dt = form.DataSources.DataTables.Item("conDt");
                        // The table is emptied here as well as when another tab is chosen in
                        // SwitchPanel, so rows added here start from row 0.
                        dt.Rows.Clear();
                        // Adds all rows in one call, then fills them by zero-based index; rowNoCol
                        // holds a one-based counter, so the first period shows as 1.
                        dt.Rows.Add(periods.Count);

                        for (int i = 0; i < periods.Count; i++)
                        {
                            dt.SetValue("rowNoCol", i, i + 1);
                            // Dates are written as text in "yyyy-MM-dd HH:mm", so the CSV export
                            // below copies this exact text.
                            dt.SetValue("conSdtCol", i, periods[i].StartDate.ToString("yyyy-MM-dd HH:mm"));
                            dt.SetValue("conEdtCol", i, periods[i].EndDate.ToString("yyyy-MM-dd HH:mm"));
                            dt.SetValue("conAvlCol", i, periods[i].Availability);
                        }

                        // Columns are bound to the table each time before LoadFromDataSource
                        // copies the table into the matrix.
                        mtx.Columns.Item("rowNoCol").DataBind.Bind("conDt", "rowNoCol");
                        mtx.Columns.Item("conSdtCol").DataBind.Bind("conDt", "conSdtCol");
                        mtx.Columns.Item("conEdtCol").DataBind.Bind("conDt", "conEdtCol");
                        mtx.Columns.Item("conAvlCol").DataBind.Bind("conDt", "conAvlCol");
                        mtx.LoadFromDataSource();

                        // Export and chart are enabled only when rows were loaded; with zero rows
                        // they keep whatever state they had, and on an exception both are
                        // disabled.
                        if (mtx.RowCount > 0)
                        {
                            form.Items.Item("expCsvBtn").Enabled = true;
                            form.Items.Item("cclChrBtn").Enabled = true;
                        }

                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsLoadSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                    catch (Exception ex)
                    {
                        form.Items.Item("expCsvBtn").Enabled = false;
                        form.Items.Item("cclChrBtn").Enabled = false;
                        ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsLoadError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else
                {
                    ConnectionHolder.Application.StatusBar.SetText(string.Empty, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }

            // Writes the continuous table to a new CSV file in the company's Excel documents
            // folder, named by the current local time, such as 2024-05-01_13-45-10.csv; without a
            // folder set only an error is shown.
            if (itemEvent.ItemUID == "expCsvBtn")
            {
                DataTable dt = form.DataSources.DataTables.Item("conDt");

                if (dt != null)
                {
                    if (!string.IsNullOrEmpty(ConnectionHolder.Company.ExcelDocsPath))
                    {
                        try
                        {
                            string path = Path.Combine(ConnectionHolder.Company.ExcelDocsPath, $"{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}.csv");
                            using (TextWriter tw = new StreamWriter(path))
                            {

                            // Each row becomes "start;end;availability" with no header line; the
                            // success text with the path is set inside this loop, so it appears
                            // only when the table has rows.
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                StringBuilder sb = new StringBuilder();
                                sb.Append(dt.GetValue("conSdtCol", i));
                                sb.Append(';');
                                sb.Append(dt.GetValue("conEdtCol", i));
                                sb.Append(';');
                                sb.Append(dt.GetValue("conAvlCol", i));

                                tw.WriteLine(sb.ToString());

                                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsFileCreationSuccess")} ({path})", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            }

                            tw.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsFileCreationError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsExcelPathError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }

            // The chart form learns which calendar form to read from the "Temp" entry; any earlier
            // entry is removed first so exactly one value sits under that key when the chart form
            // is dispatched.
            if (itemEvent.ItemUID == "cclChrBtn")
            {
                if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey("Temp"))
                {
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove("Temp");
                }

                ContinuousPeriodsChartForm.CapacityCalendarFormUids.Add("Temp", FormUID);
                FormDispatcher.Dispatch("ConPerChart").LoadForm();
            }
        }

        /// <summary>
        /// Both the code and the name column open the master data form for the value in the code
        /// column of the pressed row; an empty code opens nothing.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ColUID == "rscCodCol" || itemEvent.ColUID == "rscNamCol")
            {
                Form form = itemEvent.CurrentForm;
                string rscCode = (((SAPbouiCOM.Matrix)form.Items.Item("cclRscMtx").Specific).GetCellSpecific("rscCodCol", itemEvent.Row) as SAPbouiCOM.EditText).Value;

                if (!string.IsNullOrEmpty(rscCode))
                {
                    // GetResourceCode returns an empty string when the lookup throws, and that
                    // empty value is still passed to the opener.
                    API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", GetResourceCode(rscCode), true);
                }
            }
        }

        /// <summary>
        /// Reloading with the second argument true and writing straight back makes the form show
        /// the document's version of the edited code box or matrix.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                ICapacityCalendar cc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                cc.LoadFromForm(form, true);
                cc.LoadToForm(form);
            }
        }

        /// <summary>
        /// Reads the form's default size from its XML definition under the working directory; a
        /// zero height or width, or any exception while reading, falls back to a resizer built with
        /// 400 and 600.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\CapacityCalendar\DORBEFEN_CapacityCalendarForm.xml", "DORBEFEN_CapCalendar_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\CapacityCalendar\DORBEFEN_CapacityCalendarForm.xml", "DORBEFEN_CapCalendar_");

                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(400, 600);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(400, 600);
            }

            // Marks the resize that follows loading as one to skip, so the rectangles are not
            // scaled against the initial layout.
            isFormResizedForInitialization = true;
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Lets the next 1282 status change after a reopen keep the period controls enabled.
            isFormModeChangedForInitialization = true;
        }

        /// <summary>
        /// Resizes the four rectangles only on after-events that are not the first resize following
        /// a load; the flag is cleared on every call, including the skipped one.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "cclRscRct", "cclPrdRct", "cclDPrRct", "cclConRct" });
            }

            isFormResizedForInitialization = false;
        }

        /// <summary>
        /// Writes each chosen resource into consecutive resource lines starting at the row the list
        /// was opened from.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            DataTable selectedItems = cflEvent.SelectedObjects;

            if (selectedItems != null)
            {
                if (cflEvent.ChooseFromListUID == "CFL_RSC_CODE" || cflEvent.ChooseFromListUID == "CFL_RSC_CODE_MULTI" || cflEvent.ChooseFromListUID == "CFL_RSC_NAME" || cflEvent.ChooseFromListUID == "CFL_RSC_NAME_MULTI")
                {
                    Form form = itemEvent.CurrentForm;
                    ICapacityCalendar cc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;

                    // The calendar is reloaded from the form on each pass, so the line written by
                    // the previous pass is already present before SetCurrentLine is called.
                    for (int i = 0; i < selectedItems.Rows.Count; i++)
                    {
                        string rscCode = selectedItems.GetValue("U_RscCode", i).ToString();

                        if (!string.IsNullOrEmpty(rscCode))
                        {
                            cc.LoadFromForm(form, true);
                            // The index is Row - 1 + i: opened from row 2 with three selections it
                            // passes 1, 2 and 3; a row with an empty code is skipped but still
                            // uses up its index.
                            cc.Resources.SetCurrentLine(itemEvent.Row - 1 + i);
                            cc.Resources.U_CalCode = cc.U_CalCode;
                            cc.Resources.U_RscCode = rscCode;
                            cc.LoadToForm(form);
                        }
                    }

                    // The form is moved to Update mode so the new lines are saved, unless it is
                    // still in Add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
        }

        /// <summary>
        /// For menu 1281 every editable control of the calendar and period panes is disabled inside
        /// a freeze; for menu 1282 only the weekday, separate, period and button controls are
        /// disabled, and not on the first such change after construction or close.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form form = menuEvent.CurrentForm;

            if (menuEvent.MenuUID == "1281")
            {
                form.Freeze(true);

                form.Items.Item("cclRmkBox").Enabled = false;
                form.Items.Item("cclRscMtx").Enabled = false;
                form.Items.Item("cclPrdMtx").Enabled = false;
                form.Items.Item("cclConMtx").Enabled = false;

                form.Items.Item("dprMonCbx").Enabled = false;
                form.Items.Item("dprTueCbx").Enabled = false;
                form.Items.Item("dprWedCbx").Enabled = false;
                form.Items.Item("dprThuCbx").Enabled = false;
                form.Items.Item("dprFriCbx").Enabled = false;
                form.Items.Item("dprSatCbx").Enabled = false;
                form.Items.Item("dprSunCbx").Enabled = false;
                form.Items.Item("dprSepCbx").Enabled = false;

                form.Items.Item("prdStDBox").Enabled = false;
                form.Items.Item("prdEnDBox").Enabled = false;
                form.Items.Item("prdStHBox").Enabled = false;
                form.Items.Item("prdEnHBox").Enabled = false;
                form.Items.Item("prdStMBox").Enabled = false;
                form.Items.Item("prdEnMBox").Enabled = false;
                form.Items.Item("prdAvlBox").Enabled = false;
                form.Items.Item("prdCrtBtn").Enabled = false;
                form.Items.Item("prdClrBtn").Enabled = false;

                form.Freeze(false);
            }
            else if (menuEvent.MenuUID == "1282")
            {
                if (!isFormModeChangedForInitialization)
                {
                    form.Items.Item("dprMonCbx").Enabled = false;
                    form.Items.Item("dprTueCbx").Enabled = false;
                    form.Items.Item("dprWedCbx").Enabled = false;
                    form.Items.Item("dprThuCbx").Enabled = false;
                    form.Items.Item("dprFriCbx").Enabled = false;
                    form.Items.Item("dprSatCbx").Enabled = false;
                    form.Items.Item("dprSunCbx").Enabled = false;
                    form.Items.Item("dprSepCbx").Enabled = false;

                    form.Items.Item("prdStDBox").Enabled = false;
                    form.Items.Item("prdEnDBox").Enabled = false;
                    form.Items.Item("prdStHBox").Enabled = false;
                    form.Items.Item("prdEnHBox").Enabled = false;
                    form.Items.Item("prdStMBox").Enabled = false;
                    form.Items.Item("prdEnMBox").Enabled = false;
                    form.Items.Item("prdAvlBox").Enabled = false;
                    form.Items.Item("prdCrtBtn").Enabled = false;
                    form.Items.Item("prdClrBtn").Enabled = false;
                }
            }

            // Cleared on every status change whatever the menu, so only the first 1282 after
            // construction or close is skipped.
            isFormModeChangedForInitialization = false;
        }

        /// <summary>
        /// Only events from forms whose type is DORBEFEN_CapCalendar reach this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CapCalendar";
        }

        /// <summary>
        /// Maps each tab to a pane level from 1 to 4 and points form settings at that pane's
        /// matrix; the day-period pane has settings turned off.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "cclRscTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cclRscMtx";
                    form.PaneLevel = 1;
                    // The continuous table is cleared on every tab except the continuous one,
                    // whose data OnItemPressedAfter rebuilds right after this method returns.
                    form.DataSources.DataTables.Item("conDt").Rows.Clear();
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cclPrdTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cclPrdMtx";
                    form.PaneLevel = 2;
                    form.DataSources.DataTables.Item("conDt").Rows.Clear();
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cclDPrTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;

                    // Period controls get fresh defaults only outside Find and Add modes; the form
                    // is already frozen here, so the reset is asked not to freeze it again, and
                    // the weekday choices are kept.
                    if (form.Mode != BoFormMode.fm_FIND_MODE && form.Mode != BoFormMode.fm_ADD_MODE)
                    {
                        ResetPeriodControlsDataSources(ConnectionHolder.Application.Forms.Item(itemEvent.FormUID), false, false);
                    }

                    form.DataSources.DataTables.Item("conDt").Rows.Clear();
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cclConTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cclConMtx";
                    form.PaneLevel = 4;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception while switching shows its message and leaves the form as far as it
                // got, possibly still frozen.
                application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Fills the period controls with defaults taken from the company date and time; freezeForm
        /// wraps the work in its own freeze, and clearDaysDs also unticks all seven weekdays.
        /// </summary>
        private void ResetPeriodControlsDataSources(Form form, bool freezeForm, bool clearDaysDs)
        {
            try
            {
                if (freezeForm)
                {
                    form.Freeze(true);
                }

                if (clearDaysDs)
                {
                    form.DataSources.UserDataSources.Item("PrdMonDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdTueDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdWedDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdThuDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdFriDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdSatDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdSunDs").ValueEx = "N";
                }

                // Separate creation is disabled after every reset, matching the rule that it is
                // enabled only while all seven days are ticked.
                form.Items.Item("dprSepCbx").Enabled = false;

                UserDataSource startDateField = form.DataSources.UserDataSources.Item("StrDateDs");
                DateTime dtNow = ConnectionHolder.GetCompanyDateTime("");
                // Dates are stored as yyyyMMdd, the format ValidateDateTimeRange and DateTimeRange
                // parse back.
                startDateField.ValueEx = dtNow.ToString("yyyyMMdd");

                UserDataSource endDateField = form.DataSources.UserDataSources.Item("EndDateDs");
                dtNow = ConnectionHolder.GetCompanyDateTime("");
                // End date is one month after today, for example 20240131 becomes 20240229 because
                // AddMonths clamps to the last day of the month.
                dtNow = dtNow.AddMonths(1);
                endDateField.ValueEx = dtNow.ToString("yyyyMMdd");

                UserDataSource startHourField = form.DataSources.UserDataSources.Item("StrHourDs");
                dtNow = ConnectionHolder.GetCompanyDateTime("");
                startHourField.ValueEx = dtNow.Hour.ToString();

                UserDataSource endHourField = form.DataSources.UserDataSources.Item("EndHourDs");
                dtNow = ConnectionHolder.GetCompanyDateTime("");
                // Start and end hour are both the current hour; only the minutes differ.
                endHourField.ValueEx = dtNow.Hour.ToString();

                UserDataSource startMinuteField = form.DataSources.UserDataSources.Item("StrMinDs");
                dtNow = ConnectionHolder.GetCompanyDateTime("");
                startMinuteField.ValueEx = dtNow.Minute.ToString();

                UserDataSource endMinuteField = form.DataSources.UserDataSources.Item("EndMinDs");
                dtNow = ConnectionHolder.GetCompanyDateTime("");
                // End minute is one past the current minute, so at 14:37 the range is 14:37 to
                // 14:38; at 14:59 the end minute becomes 0 while the end hour stays 14.
                dtNow = dtNow.AddMinutes(1);
                endMinuteField.ValueEx = dtNow.Minute.ToString();

                UserDataSource availabilityField = form.DataSources.UserDataSources.Item("AvlDs");
                // Availability defaults to 100, the top of the range ValidateAvailability accepts.
                availabilityField.ValueEx = 100.ToString();
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                if (freezeForm)
                {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Adds new lines to the calendar's periods from the period controls and writes the
        /// calendar back to the form.
        /// </summary>
        private void CreateNewPeriods(Form form)
        {
            try
            {
                // The && means availability is checked only when the date range is valid, so at
                // most one validation message is shown.
                if (ValidateDateTimeRange(form) && ValidateAvailability(form))
                {
                    // Periods are created only in OK or Update mode; any other mode shows a mode
                    // error and adds nothing.
                    if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE)
                    {
                        DaysSelection daysSelection = GetDaysSelection(form);
                        bool createSeparately = GetCreateSeparatelyState(form);

                        // With all seven days and no separate creation a single period covers the
                        // whole range, from start date and time to end date and time.
                        if (daysSelection == DaysSelection.All && !createSeparately)
                        {
                            ICapacityCalendar cc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                            cc.LoadFromForm(form, true);

                            DateTimeRange period = new DateTimeRange(
                                form.DataSources.UserDataSources.Item("StrDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrMinDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndMinDs").ValueEx
                                );

                            cc.Periods.U_CalCode = cc.U_CalCode;
                            cc.Periods.U_StartDate = period.StartDate;
                            cc.Periods.U_StartTime = period.StartHour;
                            cc.Periods.U_EndDate = period.EndDate;
                            cc.Periods.U_EndTime = period.EndHour;
                            // Availability is parsed with the invariant culture, the same way
                            // ValidateAvailability checked it.
                            cc.Periods.U_Availability = Convert.ToDouble(form.DataSources.UserDataSources.Item("AvlDs").ValueEx, CultureInfo.InvariantCulture);
                            cc.Periods.Add();

                            cc.LoadToForm(form);

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (daysSelection == DaysSelection.Several || (daysSelection == DaysSelection.All && createSeparately))
                        {
                            ICapacityCalendar cc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                            cc.LoadFromForm(form, true);

                            DateTimeRange period = new DateTimeRange(
                                form.DataSources.UserDataSources.Item("StrDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrMinDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndMinDs").ValueEx
                                );

                            List<DayOfWeek> days = GetDays(form);

                            // The loop includes both ends: from Monday the 1st to Sunday the 7th
                            // with Monday and Wednesday ticked it adds two periods, on the 1st and
                            // the 3rd.
                            for (DateTime date = period.StartDate; date <= period.EndDate; date = date.AddDays(1))
                            {
                                // If GetDays returned null, this call throws and the catch below
                                // shows the period creation error.
                                if (days.Contains(date.DayOfWeek))
                                {
                                    cc.Periods.U_CalCode = cc.U_CalCode;
                                    cc.Periods.U_StartDate = date;
                                    cc.Periods.U_StartTime = period.StartHour;
                                    cc.Periods.U_EndDate = date;
                                    cc.Periods.U_EndTime = period.EndHour;
                                    cc.Periods.U_Availability = Convert.ToDouble(form.DataSources.UserDataSources.Item("AvlDs").ValueEx, CultureInfo.InvariantCulture);
                                    cc.Periods.Add();
                                }
                            }

                            cc.LoadToForm(form);

                            if (form.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else
                        {
                            // Reached when no weekday is ticked or GetDaysSelection failed.
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_NoneDaysSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    else
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PeriodIncorrectFormMode"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_PeriodCreateError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Returns true only when the separate-creation data source holds exactly "Y"; any other
        /// value or an exception gives false.
        /// </summary>
        private bool GetCreateSeparatelyState(Form form)
        {
            try
            {
                if (form.DataSources.UserDataSources.Item("PrdSepDs").ValueEx == "Y")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts the weekday data sources holding "Y": none gives None, all seven give All, one to
        /// six give Several; an exception gives None, which CreateNewPeriods reports as no day
        /// selected.
        /// </summary>
        private DaysSelection GetDaysSelection(Form form)
        {
            int noOfDaysSelected = 0;

            try
            {
                if (form.DataSources.UserDataSources.Item("PrdMonDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (form.DataSources.UserDataSources.Item("PrdTueDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (form.DataSources.UserDataSources.Item("PrdWedDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (form.DataSources.UserDataSources.Item("PrdThuDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (form.DataSources.UserDataSources.Item("PrdFriDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (form.DataSources.UserDataSources.Item("PrdSatDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (form.DataSources.UserDataSources.Item("PrdSunDs").ValueEx == "Y")
                {
                    noOfDaysSelected++;
                }

                if (noOfDaysSelected == 0)
                {
                    return DaysSelection.None;
                }
                else if (noOfDaysSelected == 7)
                {
                    return DaysSelection.All;
                }
                else
                {
                    return DaysSelection.Several;
                }
            }
            catch (Exception)
            {
                return DaysSelection.None;
            }
        }

        /// <summary>
        /// Returns the ticked weekdays in Monday-to-Sunday order; an exception while reading
        /// returns null rather than a partial list.
        /// </summary>
        private List<DayOfWeek> GetDays(Form form)
        {
            List<DayOfWeek> daysOfWeek = new List<DayOfWeek>();

            try
            {
                if (form.DataSources.UserDataSources.Item("PrdMonDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Monday);
                }

                if (form.DataSources.UserDataSources.Item("PrdTueDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Tuesday);
                }

                if (form.DataSources.UserDataSources.Item("PrdWedDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Wednesday);
                }

                if (form.DataSources.UserDataSources.Item("PrdThuDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Thursday);
                }

                if (form.DataSources.UserDataSources.Item("PrdFriDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Friday);
                }

                if (form.DataSources.UserDataSources.Item("PrdSatDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Saturday);
                }

                if (form.DataSources.UserDataSources.Item("PrdSunDs").ValueEx == "Y")
                {
                    daysOfWeek.Add(DayOfWeek.Sunday);
                }
            }
            catch (Exception)
            {
                return null;
            }

            return daysOfWeek;
        }

        /// <summary>
        /// Accepts availability from 0 to 100 inclusive, parsed with the invariant culture so
        /// "75.5" is read as seventy-five and a half; an out-of-range value and a failed conversion
        /// each show their own message.
        /// </summary>
        private bool ValidateAvailability(Form form)
        {
            bool valid = true;

            try
            {
                double avl = Convert.ToDouble(form.DataSources.UserDataSources.Item("AvlDs").ValueEx, CultureInfo.InvariantCulture);

                if (avl < 0 || avl > 100)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AvailabilityPeriodIncorrect"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    valid = false;
                }
            }
            catch (Exception)
            {
                ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_AvailabilityConversionError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                valid = false;
            }

            return valid;
        }

        /// <summary>
        /// Checks the period controls in a fixed order and stops at the first failure with its
        /// message: empty dates, hours outside 0 to 23, minutes outside 0 to 59, then the order of
        /// start and end.
        /// </summary>
        private bool ValidateDateTimeRange(Form form)
        {
            try
            {
                string startDate = form.DataSources.UserDataSources.Item("StrDateDs").ValueEx;
                string endDate = form.DataSources.UserDataSources.Item("EndDateDs").ValueEx;

                // Hours and minutes are converted before the empty-date check, so non-numeric text
                // lands in the catch and shows the generic validation error.
                int strHour = Convert.ToInt32(form.DataSources.UserDataSources.Item("StrHourDs").ValueEx);
                int endHour = Convert.ToInt32(form.DataSources.UserDataSources.Item("EndHourDs").ValueEx);

                int strMin = Convert.ToInt32(form.DataSources.UserDataSources.Item("StrMinDs").ValueEx);
                int endMin = Convert.ToInt32(form.DataSources.UserDataSources.Item("EndMinDs").ValueEx);

                if (string.IsNullOrEmpty(startDate) || string.IsNullOrEmpty(endDate))
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_StartDateEndDateNotDefined"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                if (strHour < 0 || strHour > 23 || endHour < 0 || endHour > 23)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_StartHourEndHourIncorrect"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                if (strMin < 0 || strMin > 59 || endMin < 0 || endMin > 59)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_StartMinuteEndMinuteIncorrect"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                // ParseExact throws for text that is not exactly eight digits forming a date,
                // which also ends in the catch.
                DateTime tmpStrDate = DateTime.ParseExact(startDate, "yyyyMMdd", null);
                DateTime tmpEndDate = DateTime.ParseExact(endDate, "yyyyMMdd", null);

                if (tmpStrDate > tmpEndDate)
                {
                    ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_StartDateAfterEndDate"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }
                else if (tmpStrDate == tmpEndDate)
                {
                    if (strHour > endHour)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_StartHourAfterEndHour"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return false;
                    }
                    else if (strHour == endHour && strMin >= endMin)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_StartMinuteAfterEndMinute"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_StartDateEndDateValidationError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Converts the matrix value through Technology.GetResourceCode; an empty input or any
        /// exception yields an empty string.
        /// </summary>
        private string GetResourceCode(string rscCode)
        {
            if (!string.IsNullOrEmpty(rscCode))
            {
                try
                {
                    return Technology.GetResourceCode(string.Empty, rscCode);
                }
                catch
                {
                    return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Result of GetDaysSelection; CreateNewPeriods and the weekday check box handler branch on
        /// it.
        /// </summary>
        private enum DaysSelection
        {
            All = 0,
            Several = 1,
            None = 2
        }

        /// <summary>
        /// Parses the period controls into start and end dates plus start and end date-times with
        /// hour and minute, seconds always zero.
        /// </summary>
        private class DateTimeRange
        {
            #region Private fields

            private DateTime startDate;
            private DateTime endDate;
            private DateTime startHour;
            private DateTime endHour;

            #endregion

            #region Public constructors

            /// <summary>
            /// If any part fails to parse, the exception is swallowed and every field not yet
            /// assigned keeps the default DateTime value, DateTime.MinValue.
            /// </summary>
            public DateTimeRange(string startDate, string startHour, string startMinute, string endDate, string endHour, string endMinute)
            {
                try
                {
                    this.startDate = DateTime.ParseExact(startDate, "yyyyMMdd", null);
                    this.endDate = DateTime.ParseExact(endDate, "yyyyMMdd", null);
                    // The start time is built on the start date and the end time on the end date,
                    // so 20240101, 8, 30 gives 2024-01-01 08:30:00.
                    this.startHour = new DateTime(this.startDate.Year, this.startDate.Month, this.startDate.Day, Convert.ToInt32(startHour), Convert.ToInt32(startMinute), 0);
                    this.endHour = new DateTime(this.endDate.Year, this.endDate.Month, this.endDate.Day, Convert.ToInt32(endHour), Convert.ToInt32(endMinute), 0);
                }
                catch (Exception)
                {

                }
            }

            #endregion

            #region Public properties

            public DateTime StartDate
            {
                get
                {
                    return startDate;
                }
            }

            public DateTime EndDate
            {
                get
                {
                    return endDate;
                }
            }

            /// <summary>
            /// Holds a full date and time, not only the hour; it carries the start date.
            /// </summary>
            public DateTime StartHour
            {
                get
                {
                    return startHour;
                }
            }

            /// <summary>
            /// Holds a full date and time on the end date.
            /// </summary>
            public DateTime EndHour
            {
                get
                {
                    return endHour;
                }
            }
            #endregion
        }
    }
}
