/*
 * Handles the user-interface events of the capacity calendar form (form type
 * "DORBEFEN_CapCalendar"): assigning resources through choose-from-lists, generating periods from
 * a date and time range and a weekday choice, listing the sorted continuous periods, exporting
 * them to CSV and opening a chart form. Most handlers create a fresh ICapacityCalendar document,
 * copy the form into it with LoadFromForm, change it, then write it back with LoadToForm, so the
 * form itself holds the state between events. Two flags, isFormResizedForInitialization and
 * isFormModeChangedForInitialization, make the first resize and the first status change after a
 * load or close act as initialization. Tab presses switch pane levels and empty the
 * continuous-periods table, which the continuous tab rebuilds from the document.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ContinuousPeriodsChart;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using BoFormMode = SAPbouiCOM.BoFormMode;
using Translations = CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.CapacityCalendar {

    [EnableEvent("DORBEFEN_CapCalendar")]
    partial class CapacityCalendarEventHandler : ApplicationItemEvent {

        /// <summary>
        /// Both flags start true so the first resize and the first status change seen by this
        /// handler are skipped. itemsToValidate names the code box and the two matrices whose edits
        /// trigger the document round trip in OnValidateAfter. weekdayCheckBoxes names the seven
        /// checkboxes whose presses re-evaluate the "create separately" checkbox in
        /// OnItemPressedAfter.
        /// </summary>
        public CapacityCalendarEventHandler() {
            isFormResizedForInitialization = true;
            isFormModeChangedForInitialization = true;
            itemsToValidate = new List<string>() {
                "cclCodBox", "cclRscMtx", "cclPrdMtx"
            };
            weekdayCheckBoxes = new List<string>() {
                "dprMonCbx", "dprTueCbx", "dprWedCbx", "dprThuCbx", "dprFriCbx", "dprSatCbx", "dprSunCbx"
            };
        }

        /// <summary>
        /// The "Load" user data source works as a countdown of matrix loads to suppress. While it
        /// is above zero, each load is cancelled through SetBubbleEvent(false) and the counter
        /// drops by one; for example "2" cancels the next two loads and ends at "0". An empty or
        /// non-numeric value, or a missing data source, throws, and the empty catch lets the load
        /// go ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                Form form = itemEvent.CurrentForm;
                int curLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (curLoad > 0) {
                    SetBubbleEvent(false);

                    UserDataSource uds = form.DataSources.UserDataSources.Item("Load");
                    uds.Value = (--curLoad).ToString();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Before a choose-from-list opens on the resource code or name column, picks which list
        /// the column uses. A calendar loaded from the form gives the current number of resource
        /// lines; when the clicked row equals that count (for example row 3 with 3 lines), the
        /// multi-select lists are attached, otherwise the single-select ones. The alias decides
        /// which field the list matches on.
        /// </summary>
        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent) {
            try {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ColUID == "rscCodCol" || itemEvent.ColUID == "rscNamCol") {
                    var capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                    (capacityCalendar as UIUDOBean).LoadFromForm(form);

                    var resourceCalendarMatrix = form.Items.Item("cclRscMtx").Specific as Matrix;
                    var resourceCodeCol = resourceCalendarMatrix.Columns.Item("rscCodCol");
                    var resourceNameCol = resourceCalendarMatrix.Columns.Item("rscNamCol");

                    if (itemEvent.Row == capacityCalendar.Resources.Count) {
                        resourceCodeCol.ChooseFromListUID = "CFL_RSC_CODE_MULTI";
                        resourceNameCol.ChooseFromListUID = "CFL_RSC_NAME_MULTI";
                    }
                    else {
                        resourceCodeCol.ChooseFromListUID = "CFL_RSC_CODE";
                        resourceNameCol.ChooseFromListUID = "CFL_RSC_NAME";
                    }
                    resourceCodeCol.ChooseFromListAlias = "U_RscCode";
                    resourceNameCol.ChooseFromListAlias = "U_RscName";
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Dispatches on the pressed item. SwitchPanel runs first for every press, so a press on
        /// the continuous tab both changes the pane and then rebuilds its table below. The export
        /// and chart checks are separate if statements rather than part of the else-if chain.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                Form form = itemEvent.CurrentForm;

                SwitchPanel(ref itemEvent);
                if (itemEvent.ItemUID == "prdCrtBtn") {
                    CreateNewPeriods(ConnectionHolder.Application.Forms.Item(FormUID));
                }
                else if (itemEvent.ItemUID == "prdClrBtn") {
                    ResetPeriodControlsDataSources(ConnectionHolder.Application.Forms.Item(FormUID), true, true);
                }
                else if (weekdayCheckBoxes.Contains(itemEvent.ItemUID)) {
                    // The "create separately" checkbox only matters when all seven days are
                    // ticked; otherwise it is disabled and PrdSepDs is forced to "N", so once all
                    // seven are ticked again the re-enabled box starts unchecked.
                    if (GetDaysSelection(form) != DaysSelection.All) {
                        form.Items.Item("dprSepCbx").Enabled = false;
                        form.DataSources.UserDataSources.Item("PrdSepDs").ValueEx = "N";
                    }
                    else {
                        form.Items.Item("dprSepCbx").Enabled = true;
                    }
                }
                else if (itemEvent.ItemUID == "cclConTab") {
                    // The continuous periods are rebuilt only in OK, Add or Update mode; in any
                    // other mode the status bar is just cleared.
                    if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_ADD_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE) {
                        try {
                            form.Freeze(true);

                            var capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                            (capacityCalendar as UIUDOBean).LoadFromForm(ConnectionHolder.Application.Forms.Item(FormUID));

                            // The sorter works on a calendar freshly read from the form, so edits
                            // that are not yet saved are included in the list.
                            var sortedPeriods = new CapacityCalendarSorter(capacityCalendar).GetSortedPeriods();

                            var continuousPeriodsMatrix = form.Items.Item("cclConMtx").Specific as Matrix;
                            var continuousPeriodsTable = form.DataSources.DataTables.Item("conDt");

                            // Clearing and then adding exactly sortedPeriods.Count rows gives one
                            // table row per period; row indexes are 0-based while rowNoCol shows i
                            // + 1, so the first row displays 1.
                            continuousPeriodsTable.Rows.Clear();
                            continuousPeriodsTable.Rows.Add(sortedPeriods.Count);
                            for (int i = 0; i < sortedPeriods.Count; i++) {
                                continuousPeriodsTable.SetValue("rowNoCol", i, i + 1);
                                // Dates are stored as "yyyy-MM-dd HH:mm" strings, and the CSV
                                // export later writes these strings unchanged.
                                continuousPeriodsTable.SetValue("conSdtCol", i, sortedPeriods[i].StartDate.ToString("yyyy-MM-dd HH:mm"));
                                continuousPeriodsTable.SetValue("conEdtCol", i, sortedPeriods[i].EndDate.ToString("yyyy-MM-dd HH:mm"));
                                continuousPeriodsTable.SetValue("conAvlCol", i, sortedPeriods[i].Availability);
                            }

                            // Columns are bound to the conDt table before LoadFromDataSource so
                            // the matrix shows the rows just written.
                            continuousPeriodsMatrix.Columns.Item("rowNoCol").DataBind.Bind("conDt", "rowNoCol");
                            continuousPeriodsMatrix.Columns.Item("conSdtCol").DataBind.Bind("conDt", "conSdtCol");
                            continuousPeriodsMatrix.Columns.Item("conEdtCol").DataBind.Bind("conDt", "conEdtCol");
                            continuousPeriodsMatrix.Columns.Item("conAvlCol").DataBind.Bind("conDt", "conAvlCol");
                            continuousPeriodsMatrix.LoadFromDataSource();

                            // Export and chart stay usable only when at least one row was loaded.
                            if (continuousPeriodsMatrix.RowCount > 0) {
                                form.Items.Item("expCsvBtn").Enabled = true;
                                form.Items.Item("cclChrBtn").Enabled = true;
                            }

                            ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsLoadSuccess"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        }
                        catch (Exception e) {
                            // On any failure the export and chart buttons are disabled, and the
                            // finally block always unfreezes the form.
                            form.Items.Item("expCsvBtn").Enabled = false;
                            form.Items.Item("cclChrBtn").Enabled = false;
                            ConnectionHolder.Application.StatusBar.SetText($"{Translations.Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsLoadError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally {
                            form.Freeze(false);
                        }
                    }
                    else {
                        ConnectionHolder.Application.StatusBar.SetText("", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                    }
                }
                // Writes the continuous-periods table to a CSV in the company's Excel documents
                // path, named after the current local time to the second. Each row becomes
                // "start;end;availability" with no header line; when the path is empty only an
                // error message is shown.
                if (itemEvent.ItemUID == "expCsvBtn") {
                    DataTable continuousPeriodsTable = form.DataSources.DataTables.Item("conDt");
                    if (continuousPeriodsTable != null) {
                        if (!String.IsNullOrEmpty(ConnectionHolder.Company.ExcelDocsPath)) {
                            try {
                                string fileName = Path.Combine(ConnectionHolder.Company.ExcelDocsPath, $"{DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss")}.csv");
                                TextWriter tw = new StreamWriter(fileName);

                                for (int i = 0; i < continuousPeriodsTable.Rows.Count; i++) {
                                    StringBuilder sb = new StringBuilder();

                                    sb.Append(continuousPeriodsTable.GetValue("conSdtCol", i));
                                    sb.Append(';');
                                    sb.Append(continuousPeriodsTable.GetValue("conEdtCol", i));
                                    sb.Append(';');
                                    sb.Append(continuousPeriodsTable.GetValue("conAvlCol", i));

                                    tw.WriteLine(sb.ToString());

                                    // The message is set inside the row loop, so an empty table
                                    // produces an empty file and no success message.
                                    ConnectionHolder.Application.StatusBar.SetText($"{Translations.Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsFileCreationSuccess")} ({fileName})", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                                }

                                tw.Close();
                            }
                            catch (Exception e) {
                                ConnectionHolder.Application.StatusBar.SetText($"{Translations.Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsFileCreationError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            }
                        }
                        else {
                            ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_ContinuousPeriodsExcelPathError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                }
                // Stores this form's UID under the key "Temp" in the chart form's static map
                // before that form is loaded; removing an earlier entry first keeps Add from
                // meeting a duplicate key.
                if (itemEvent.ItemUID == "cclChrBtn") {
                    if (ContinuousPeriodsChartForm.CapacityCalendarFormUids.ContainsKey("Temp")) {
                        ContinuousPeriodsChartForm.CapacityCalendarFormUids.Remove("Temp");
                    }
                    ContinuousPeriodsChartForm.CapacityCalendarFormUids.Add("Temp", FormUID);
                    FormDispatcher.Dispatch("ConPerChart").LoadForm();
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// The link arrow on either resource column reads the code from the code column of the
        /// clicked row, even when the name column was clicked. An empty code opens nothing;
        /// otherwise the code passes through GetResourceCode and the "DORBEFEN_12" master-data form
        /// is opened with the result.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.ColUID == "rscCodCol" || itemEvent.ColUID == "rscNamCol") {
                    var form = itemEvent.CurrentForm;
                    var resourceMatrix = form.Items.Item("cclRscMtx").Specific as Matrix;
                    var resourceCode = (resourceMatrix.GetCellSpecific("rscCodCol", itemEvent.Row) as EditText).Value;
                    if (!string.IsNullOrEmpty(resourceCode)) {
                        CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_12", GetResourceCode(resourceCode));
                    }
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Only changed items from itemsToValidate trigger this. The form is read into a new
        /// calendar and written straight back, so whatever the document's load and write logic
        /// derives is applied to the form again.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (itemEvent.ItemChanged && itemsToValidate.Contains(itemEvent.ItemUID)) {
                    Form form = itemEvent.CurrentForm;
                    var capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                    (capacityCalendar as UIUDOBean).LoadFromForm(form);
                    (capacityCalendar as UIUDOBean).LoadToForm(form);
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Takes the default form size from the form's XML definition under the working directory.
        /// A zero height or width, or any exception while reading, falls back to a 400 by 600
        /// resizer (height first, as in the other constructor call). Setting the resize flag makes
        /// the resize event that follows the load be treated as initialization.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                try {
                    int height = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\CapacityCalendar\\DORBEFEN_CapacityCalendarForm.xml", "DORBEFEN_CapCalendar_");
                    int width = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\CapacityCalendar\\DORBEFEN_CapacityCalendarForm.xml", "DORBEFEN_CapCalendar_");

                    if (height == 0 || width == 0) {
                        rectangleResizer = new RectangleResizer(400, 600);
                    }
                    else {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception) {
                    rectangleResizer = new RectangleResizer(400, 600);
                }
                isFormResizedForInitialization = true;
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Resetting the mode flag makes the first status change after the next load count as
        /// initialization in OnFormStatusChanged.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                isFormModeChangedForInitialization = true;
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Resizes the four panel rectangles on after-events only, and skips exactly one resize
        /// while the initialization flag is set. The flag is cleared after every call, whether the
        /// resize ran or not.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization) {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "cclRscRct", "cclPrdRct", "cclDPrRct", "cclConRct" });
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception e) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            try {
                var cfl = itemEvent.CFL_Event;
                var rscData = cfl.SelectedObjects;
                if (rscData != null) {
                    if (cfl.ChooseFromListUID == "CFL_RSC_CODE" || cfl.ChooseFromListUID == "CFL_RSC_CODE_MULTI" || cfl.ChooseFromListUID == "CFL_RSC_NAME" || cfl.ChooseFromListUID == "CFL_RSC_NAME_MULTI") {
                        var form = itemEvent.CurrentForm;
                        var capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                        for (int i = 0; i < rscData.Rows.Count; i++) {
                            string rscCode = rscData.GetValue("U_RscCode", i).ToString();
                            if (!string.IsNullOrEmpty(rscCode)) {
                                (capacityCalendar as UIUDOBean).LoadFromForm(form);
                                capacityCalendar.Resources.SetCurrentLine(itemEvent.Row - 1 + i);
                                capacityCalendar.Resources.U_CalCode = capacityCalendar.U_CalCode;
                                capacityCalendar.Resources.U_RscCode = rscCode;
                                (capacityCalendar as UIUDOBean).LoadToForm(form);
                            }
                        }
                        if (form.Mode != BoFormMode.fm_ADD_MODE) {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Menu 1281 is the standard Find command in SAP Business One: it disables every editing
        /// control, including the remark box and all three matrices, inside a freeze. Menu 1282,
        /// the standard Add command, disables only the period-generation controls, except on the
        /// first status change after a load or close while the flag is still set. The flag is
        /// cleared after every status change.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent) {
            try {
                Form form = menuEvent.CurrentForm;
                if (menuEvent.MenuUID == "1281") {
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
                else if (menuEvent.MenuUID == "1282") {
                    if (!isFormModeChangedForInitialization) {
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
                isFormModeChangedForInitialization = false;
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// This handler only takes events whose form type is "DORBEFEN_CapCalendar".
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent) {
            try {
                return itemEvent.FormTypeEx == "DORBEFEN_CapCalendar";
            }
            catch (Exception e) {
                throw;
            }
        }

        /// <summary>
        /// Each tab maps to a pane level from 1 to 4 and, where it applies, to the matrix used by
        /// the form settings; the period-generation pane turns settings off instead. The first
        /// three tabs empty conDt, so the continuous tab always rebuilds it on its next press.
        /// Errors here are only shown on the status bar, so the caller carries on with its own
        /// checks.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent) {
            try {
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "cclRscTab") {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cclRscMtx";
                    form.PaneLevel = 1;
                    form.DataSources.DataTables.Item("conDt").Rows.Clear();
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cclPrdTab") {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cclPrdMtx";
                    form.PaneLevel = 2;
                    form.DataSources.DataTables.Item("conDt").Rows.Clear();
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cclDPrTab") {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;
                    // Outside Find and Add mode, entering the generation pane refills the
                    // defaults. freezeForm is false because the form is already frozen here, and
                    // the weekday choices are kept.
                    if (form.Mode != BoFormMode.fm_FIND_MODE && form.Mode != BoFormMode.fm_ADD_MODE) {
                        ResetPeriodControlsDataSources(ConnectionHolder.Application.Forms.Item(itemEvent.FormUID), false, false);
                    }
                    form.DataSources.DataTables.Item("conDt").Rows.Clear();
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "cclConTab") {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "cclConMtx";
                    form.PaneLevel = 4;
                    form.Freeze(false);
                }
            }
            catch (Exception e) {
                application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Fills the period-generation fields with defaults taken from the company time: start
        /// today, end one month later, both hours set to the current hour, start minute set to the
        /// current minute, end minute set to the next minute, and availability 100. At 14:59, for
        /// example, the range starts at 14:59 and ends at 14:00, which passes validation because
        /// the end date is a month later. clearDaysDs also resets the seven weekday sources to "N".
        /// The form is frozen and unfrozen only when freezeForm asks for it.
        /// </summary>
        private void ResetPeriodControlsDataSources(Form form, bool freezeForm, bool clearDaysDs) {
            try {
                if (freezeForm) {
                    form.Freeze(true);
                }
                if (clearDaysDs) {
                    form.DataSources.UserDataSources.Item("PrdMonDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdTueDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdWedDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdThuDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdFriDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdSatDs").ValueEx = "N";
                    form.DataSources.UserDataSources.Item("PrdSunDs").ValueEx = "N";
                }
                form.Items.Item("dprSepCbx").Enabled = false;
                // The company time is read again for each field, so the values can fall on either
                // side of a minute boundary.
                form.DataSources.UserDataSources.Item("StrDateDs").ValueEx = ConnectionHolder.GetCompanyDateTime().ToString("yyyyMMdd");
                form.DataSources.UserDataSources.Item("EndDateDs").ValueEx = ConnectionHolder.GetCompanyDateTime().AddMonths(1).ToString("yyyyMMdd");
                form.DataSources.UserDataSources.Item("StrHourDs").ValueEx = ConnectionHolder.GetCompanyDateTime().Hour.ToString();
                form.DataSources.UserDataSources.Item("EndHourDs").ValueEx = ConnectionHolder.GetCompanyDateTime().Hour.ToString();
                form.DataSources.UserDataSources.Item("StrMinDs").ValueEx = ConnectionHolder.GetCompanyDateTime().Minute.ToString();
                form.DataSources.UserDataSources.Item("EndMinDs").ValueEx = ConnectionHolder.GetCompanyDateTime().AddMinutes(1).Minute.ToString();
                form.DataSources.UserDataSources.Item("AvlDs").ValueEx = (100).ToString();
            }
            catch (Exception e) {
                ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
            finally {
                if (freezeForm) {
                    form.Freeze(false);
                }
            }
        }

        /// <summary>
        /// Both checks must pass, and &amp;&amp; skips the availability check when the range fails.
        /// Periods are generated only in OK or Update mode; in Add mode an error is shown instead.
        /// With all days ticked and no separate creation, one period spans the whole range; with
        /// some days ticked, or all days with separate creation, each matching date gets its own
        /// period; with no days ticked an error is shown.
        /// </summary>
        private void CreateNewPeriods(Form form) {
            try {
                if (ValidateDateTimeRange(form) && ValidateAvailability(form)) {
                    if (form.Mode == BoFormMode.fm_OK_MODE || form.Mode == BoFormMode.fm_UPDATE_MODE) {
                        DaysSelection daysSelection = GetDaysSelection(form);
                        bool createSeparately = GetCreateSeparatelyState(form);

                        if (daysSelection == DaysSelection.All && !createSeparately) {
                            var capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                            (capacityCalendar as UIUDOBean).LoadFromForm(form);
                            var dtRange = new DateTimeRange(
                                form.DataSources.UserDataSources.Item("StrDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrMinDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndMinDs").ValueEx
                            );
                            // The calendar code, the dates and the times are all filled in before
                            // Periods.Add(). U_StartTime and U_EndTime take the full DateTime from
                            // StartHour and EndHour, whose dates equal the start and end dates.
                            capacityCalendar.Periods.U_CalCode = capacityCalendar.U_CalCode;
                            capacityCalendar.Periods.U_StartDate = dtRange.StartDate;
                            capacityCalendar.Periods.U_StartTime = dtRange.StartHour;
                            capacityCalendar.Periods.U_EndDate = dtRange.EndDate;
                            capacityCalendar.Periods.U_EndTime = dtRange.EndHour;
                            capacityCalendar.Periods.U_Availability = Convert.ToDouble(form.DataSources.UserDataSources.Item("AvlDs").ValueEx, CultureInfo.InvariantCulture);
                            capacityCalendar.Periods.Add();
                            (capacityCalendar as UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE) {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else if (daysSelection == DaysSelection.Several || (daysSelection == DaysSelection.All && createSeparately)) {
                            var capacityCalendar = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CapacityCalendar) as ICapacityCalendar;
                            (capacityCalendar as UIUDOBean).LoadFromForm(form);
                            var dtRange = new DateTimeRange(
                                form.DataSources.UserDataSources.Item("StrDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("StrMinDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndDateDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndHourDs").ValueEx,
                                form.DataSources.UserDataSources.Item("EndMinDs").ValueEx
                            );
                            var days = GetDays(form);
                            // The loop covers both ends of the range. Over one full week with
                            // Monday and Wednesday ticked, two periods are added, each starting
                            // and ending on its own date with the same start and end times.
                            for (var date = dtRange.StartDate; date <= dtRange.EndDate; date = date.AddDays(1)) {
                                if (days.Contains(date.DayOfWeek)) {
                                    capacityCalendar.Periods.U_CalCode = capacityCalendar.U_CalCode;
                                    capacityCalendar.Periods.U_StartDate = date;
                                    capacityCalendar.Periods.U_StartTime = dtRange.StartHour;
                                    capacityCalendar.Periods.U_EndDate = date;
                                    capacityCalendar.Periods.U_EndTime = dtRange.EndHour;
                                    capacityCalendar.Periods.U_Availability = Convert.ToDouble(form.DataSources.UserDataSources.Item("AvlDs").ValueEx, CultureInfo.InvariantCulture);
                                    capacityCalendar.Periods.Add();
                                }
                            }
                            (capacityCalendar as UIUDOBean).LoadToForm(form);
                            if (form.Mode != BoFormMode.fm_ADD_MODE) {
                                form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        else {
                            ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_NoneDaysSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                    }
                    else {
                        ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_PeriodIncorrectFormMode"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception e) {
                ConnectionHolder.Application.StatusBar.SetText($"{Translations.Translation.GetTranslatedMessage("DORBEFEN_PeriodCreateError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            }
        }

        /// <summary>
        /// Only the exact value "Y" counts as ticked; any other value, or a read failure, gives
        /// false.
        /// </summary>
        private bool GetCreateSeparatelyState(Form form) {
            try {
                if (form.DataSources.UserDataSources.Item("PrdSepDs").ValueEx == "Y") {
                    return true;
                }
                return false;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Counts the ticked weekday sources: 0 gives None, 7 gives All, and 1 to 6 give Several. A
        /// read failure gives None, which makes CreateNewPeriods report that no days are selected.
        /// </summary>
        private DaysSelection GetDaysSelection(Form form) {
            int amount = 0;
            try {
                if (form.DataSources.UserDataSources.Item("PrdMonDs").ValueEx == "Y") {
                    amount++;
                }
                if (form.DataSources.UserDataSources.Item("PrdTueDs").ValueEx == "Y") {
                    amount++;
                }
                if (form.DataSources.UserDataSources.Item("PrdWedDs").ValueEx == "Y") {
                    amount++;
                }
                if (form.DataSources.UserDataSources.Item("PrdThuDs").ValueEx == "Y") {
                    amount++;
                }
                if (form.DataSources.UserDataSources.Item("PrdFriDs").ValueEx == "Y") {
                    amount++;
                }
                if (form.DataSources.UserDataSources.Item("PrdSatDs").ValueEx == "Y") {
                    amount++;
                }
                if (form.DataSources.UserDataSources.Item("PrdSunDs").ValueEx == "Y") {
                    amount++;
                }

                if (amount == 0) {
                    return DaysSelection.None;
                }
                else if (amount == 7) {
                    return DaysSelection.All;
                }
                return DaysSelection.Several;
            }
            catch (Exception) {
                return DaysSelection.None;
            }
        }

        /// <summary>
        /// Returns the ticked days in Monday-to-Sunday order, or null when a data source cannot be
        /// read.
        /// </summary>
        private List<DayOfWeek> GetDays(Form form) {
            List<DayOfWeek> days = new List<DayOfWeek>();
            try {
                if (form.DataSources.UserDataSources.Item("PrdMonDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Monday);
                }
                if (form.DataSources.UserDataSources.Item("PrdTueDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Tuesday);
                }
                if (form.DataSources.UserDataSources.Item("PrdWedDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Wednesday);
                }
                if (form.DataSources.UserDataSources.Item("PrdThuDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Thursday);
                }
                if (form.DataSources.UserDataSources.Item("PrdFriDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Friday);
                }
                if (form.DataSources.UserDataSources.Item("PrdSatDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Saturday);
                }
                if (form.DataSources.UserDataSources.Item("PrdSunDs").ValueEx == "Y") {
                    days.Add(DayOfWeek.Sunday);
                }
            }
            catch (Exception) {
                return null;
            }
            return days;
        }

        /// <summary>
        /// Availability is parsed with the invariant culture and must lie between 0 and 100, both
        /// included. Because the comma counts as a group separator there, "50.5" passes while
        /// "50,5" parses as 505 and is rejected. A value that cannot be parsed gives a conversion
        /// error message and false.
        /// </summary>
        private bool ValidateAvailability(Form form) {
            bool validationResult = true;
            try {
                double availability = Convert.ToDouble(form.DataSources.UserDataSources.Item("AvlDs").ValueEx, CultureInfo.InvariantCulture);
                if (availability < 0 || availability > 100) {
                    ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_AvailabilityPeriodIncorrect"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    validationResult = false;
                }
            }
            catch (Exception) {
                ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_AvailabilityConversionError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                validationResult = false;
            }
            return validationResult;
        }

        /// <summary>
        /// Hours and minutes are converted before any check, so an empty or non-numeric value
        /// throws and ends up in the general validation error. The order of checks is: dates
        /// present, hours within 0 to 23, minutes within 0 to 59, start date not after end date.
        /// Times are compared only when both dates are the same; then the start must be strictly
        /// earlier, so 10:30 to 10:30 on one day is rejected while 10:30 to 10:00 a day later
        /// passes.
        /// </summary>
        private bool ValidateDateTimeRange(Form form) {
            try {
                string startDateString = form.DataSources.UserDataSources.Item("StrDateDs").ValueEx;
                string endDateString = form.DataSources.UserDataSources.Item("EndDateDs").ValueEx;
                int startHour = Convert.ToInt32(form.DataSources.UserDataSources.Item("StrHourDs").ValueEx);
                int endHour = Convert.ToInt32(form.DataSources.UserDataSources.Item("EndHourDs").ValueEx);
                int startMinute = Convert.ToInt32(form.DataSources.UserDataSources.Item("StrMinDs").ValueEx);
                int endMinute = Convert.ToInt32(form.DataSources.UserDataSources.Item("EndMinDs").ValueEx);

                if (String.IsNullOrEmpty(startDateString) || String.IsNullOrEmpty(endDateString)) {
                    ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_StartDateEndDateNotDefined"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }
                if (startHour < 0 || startHour > 23 || endHour < 0 || endHour > 23) {
                    ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_StartHourEndHourIncorrect"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }
                if (startMinute < 0 || startMinute > 59 || endMinute < 0 || endMinute > 59) {
                    ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_StartMinuteEndMinuteIncorrect"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }

                // Dates must be exactly eight digits in yyyyMMdd form; anything else throws and is
                // reported by the catch below.
                DateTime startDate = DateTime.ParseExact(startDateString, "yyyyMMdd", null);
                DateTime endDate = DateTime.ParseExact(endDateString, "yyyyMMdd", null);

                if (startDate > endDate) {
                    ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_StartDateAfterEndDate"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return false;
                }
                else if (startDate == endDate) {
                    if (startHour > endHour) {
                        ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_StartHourAfterEndHour"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return false;
                    }
                    else if (startHour == endHour && startMinute >= endMinute) {
                        ConnectionHolder.Application.StatusBar.SetText(Translations.Translation.GetTranslatedMessage("DORBEFEN_StartMinuteAfterEndMinute"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return false;
                    }
                }
            }
            catch (Exception e) {
                ConnectionHolder.Application.StatusBar.SetText($"{Translations.Translation.GetTranslatedMessage("DORBEFEN_StartDateEndDateValidationError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns an empty string for an empty code or when the lookup throws, so callers never
        /// see an exception from here.
        /// </summary>
        private string GetResourceCode(string rscCode) {
            if (!string.IsNullOrEmpty(rscCode)) {
                try {
                    return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourceCode("", rscCode);
                }
                catch {
                    return string.Empty;
                }
            } else {
                return string.Empty;
            }
        }

        private partial class DateTimeRange {
            /// <summary>
            /// Parses both dates as yyyyMMdd and builds StartHour and EndHour as full DateTimes on
            /// those dates with the given hour and minute and zero seconds. Any parse failure is
            /// swallowed, so fields not yet set keep their default values; CreateNewPeriods only
            /// builds this after ValidateDateTimeRange has passed.
            /// </summary>
            public DateTimeRange(string startDate, string startHour, string startMinute, string endDate, string endHour, string endMinute) {
                try {
                    this.startDate = DateTime.ParseExact(startDate, "yyyyMMdd", null);
                    this.endDate = DateTime.ParseExact(endDate, "yyyyMMdd", null);
                    this.startHour = new DateTime(this.startDate.Year, this.startDate.Month, this.startDate.Day, Convert.ToInt32(startHour), Convert.ToInt32(startMinute), 0);
                    this.endHour = new DateTime(this.endDate.Year, this.endDate.Month, this.endDate.Day, Convert.ToInt32(endHour), Convert.ToInt32(endMinute), 0);
                }
                catch (Exception) {
                }
            }
            public DateTime StartDate { get => startDate; }
            public DateTime EndDate { get => endDate; }
            /// <summary>
            /// Despite its name, StartHour carries the start date as well as the time, and EndHour
            /// does the same for the end.
            /// </summary>
            public DateTime StartHour { get => startHour; }
            public DateTime EndHour { get => endHour; }
        }
    }
}
