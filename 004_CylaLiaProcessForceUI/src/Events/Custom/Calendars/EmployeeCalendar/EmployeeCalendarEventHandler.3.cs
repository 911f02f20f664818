/*
 * Handles item events for the employee calendar form, and HandleEvent admits only forms of type
 * "DORBEFEN_EmpCalendar". Most handlers follow one pattern: create an empty employee calendar
 * document, fill it with LoadFromForm, change it, then LoadToForm to redraw the form from the
 * document. The "YouCanBtn" button combo offers three actions. "CH" opens a holiday-code selector;
 * the chosen code comes back through OnDataSelectionAfter, and CopyHolidays expands it into
 * per-day holiday lines. "RE" drops working-hours exceptions dated before the company date, and
 * "CW" replicates exceptions up to the "TillDate" field. Tab presses switch the pane, and a "Load"
 * counter in a user data source cancels matrix load events.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Form = SAPbouiCOM.Form;
using Item = SAPbouiCOM.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// validatingControls holds the item UIDs whose changed validation makes OnValidateAfter
        /// reload the form through the document; an item missing from this list is not refreshed.
        /// </summary>
        public EmployeeCalendarEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("EmpIdTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                itemEvent.CurrentForm.EnableMenu("1283", true); // Remove option
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Acts only when the "CFL_EmployeeId" list returns at least one row, and takes empID from
        /// the first selected row alone.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                SAPbouiCOM.ChooseFromListEvent oCFLEvento = (ChooseFromListEvent)(itemEvent.CFL_Event);
                if (oCFLEvento != null &&
                    oCFLEvento.SelectedObjects != null &&
                    oCFLEvento.SelectedObjects.Rows.Count > 0 &&
                    oCFLEvento.ChooseFromListUID == "CFL_EmployeeId")
                {
                    // The employee id is set on the document rather than straight on the form, so
                    // LoadToForm redraws every bound field from one consistent state.
                    IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    udo.U_EmployeeId = oCFLEvento.SelectedObjects.GetValue("empID", 0);
                    (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // A record being added stays in add mode; any other mode is switched to update
                    // mode so the change can be saved.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Every item press goes through SwitchFolder, which does nothing for items other than the
        /// three tab UIDs.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchFolder(itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged guards against a combo event that did not change the selection.
                if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
                {
                    Form form = itemEvent.CurrentForm;
                    ButtonCombo ybtnCombo = form.Items.Item("YouCanBtn").Specific as ButtonCombo;
                    try
                    {
                        if (ybtnCombo.Selected.Value.Trim() == "CH")
                        {
                            try
                            {
                                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                                // DataSelectorForm is set up through static members before the
                                // form is loaded; FormUid records which form the selection must
                                // return to.
                                DataSelectorForm.FormUid = FormUID;
                                // Only the quoting differs: the non-MSSQL query double-quotes its
                                // identifiers so their mixed case is kept.
                                if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL)
                                {
                                    DataSelectorForm.DataTable = "SELECT '' AS Empty, HldCode FROM OHLD";
                                }
                                else
                                {
                                    DataSelectorForm.DataTable = @"SELECT '' AS ""Empty"", ""HldCode"" FROM OHLD";
                                }
                                DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_SelectHolidays");
                                DataSelectorForm.GridCaptions = new string[] { string.Empty, Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_HolidayCode") };
                                // Width 0 hides the placeholder "Empty" column, leaving only the
                                // HldCode column visible at 375.
                                DataSelectorForm.GridWidths = new int[] { 0, 375 };
                                // The row the user picks is delivered to OnDataSelectionAfter,
                                // which copies the holidays.
                                FormDispatcher.Dispatch("DataSelector").LoadForm();
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                            }
                        }

                        if (ybtnCombo.Selected.Value.Trim() == "RE")
                        {
                            IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                            // Walks backwards so a deletion shifts only rows already visited; with
                            // three rows, deleting index 1 moves index 2 down to 1, which has
                            // already been checked.
                            for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                            {
                                udo.WorkingHoursExceptions.SetCurrentLine(i);
                                DateTime date = udo.WorkingHoursExceptions.U_Date;
                                // Only the date part of each row is compared, so a row dated on
                                // the company date itself is kept.
                                if (date.Date < ConnectionHolder.GetCompanyDate())
                                {
                                    udo.WorkingHoursExceptions.DelRowAtPos(i);
                                }
                            }
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                        else if (ybtnCombo.Selected.Value.Trim() == "CW")
                        {
                            DateTime toDate;
                            try
                            {
                                // ValueEx is reshaped from yyyyMMdd to yyyy-MM-dd before parsing.
                                // The insert at 6 comes first so it does not move position 4:
                                // "yyyyMMdd" becomes "yyyyMM-dd", then "yyyy-MM-dd". An empty or
                                // short value makes Insert throw, which lands in the catch below.
                                toDate = DateTime.Parse(
                                                form.DataSources.UserDataSources.Item("TillDate")
                                                .ValueEx
                                                .Insert(6, "-")
                                                .Insert(4, "-"));
                                // The extreme DateTime values are rejected as well, because they
                                // cannot be a usable replication limit.
                                if (toDate == DateTime.MinValue || toDate == DateTime.MaxValue)
                                {
                                    StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_ReplicationInvalidDateError");
                                    return;
                                }
                            }
                            catch
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_ReplicationInvalidDateError");
                                return;
                            }
                            try
                            {
                                IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                                // The replicator works on the document just loaded from the form;
                                // its changes reach the screen only through the following
                                // LoadToForm.
                                new WorkingDaysExceptionsReplicator(udo, toDate).Replicate(udo);
                                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandler.RegisterError(ex.Message, true, ex);
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_WorkingDaysExceptionsReplicationError", new object[] { ex.Message });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from any of the three actions are registered here rather than
                        // rethrown.
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        // The caption is reset after every selection, whatever the outcome, so the
                        // button shows its generic caption again.
                        ybtnCombo.Caption = Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton");
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// "Load" acts as a countdown. While it is above zero, each matrix load is cancelled and
        /// the counter drops by one, so "2" cancels the next two loads. A missing or non-numeric
        /// value throws inside the inner try and lets the load proceed.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    int num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (num > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Only listed items whose value really changed trigger the reload, so ordinary
                // tabbing through fields costs nothing.
                if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
                {
                    IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                    try
                    {
                        // Freezing stops the form from repainting while LoadToForm rewrites it;
                        // the finally block unfreezes it even after an error.
                        form.Freeze(true);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // A failed refresh is both shown on the status bar and registered, and the
                        // event itself is not rethrown.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, Object>> data)
        {
            try
            {
                // Runs only while a data selection is pending and the target form is an employee
                // calendar, so selections made for other forms are left alone.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_EmpCalendar")
                {
                    Form form = ConnectionHolder.Application.Forms.Item(FormUid);
                    try
                    {
                        form.Freeze(true);
                        // Only the first entry of the sorted result, the one with the smallest
                        // key, is used; an empty selection just closes the selector.
                        if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                        {
                            IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            // HldCode is read as a string from the selected row; CopyHolidays
                            // returns at once for an empty code.
                            CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                            (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }
                    finally
                    {
                        form.Freeze(false);
                        // The selector's static state is disposed on every path, so the next
                        // selection starts with no leftover form id or settings.
                        DataSelectorForm.Dispose();
                        DataSelectorHolder.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returning true only for this form type keeps every handler in this class from
                // running on other forms.
                return itemEvent.FormTypeEx == "DORBEFEN_EmpCalendar";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the start date, end date and remarks of each HLD1 row for the given code and adds
        /// one holiday line per calendar day, with both ends included. A row from day 1 to day 3
        /// adds three lines with the same remarks. An empty code, a null document or no matching
        /// rows leave the document unchanged. Any failure is rethrown wrapped in a message about
        /// copying holidays.
        /// </summary>
        private void CopyHolidays(string holidayCode, IEmployeeCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
            {
                return;
            }
            if (udo == null)
            {
                return;
            }

            try
            {
                var queryManager = new QueryManager();
                queryManager.SimpleTableName = "HLD1";
                queryManager.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                queryManager.SetSimpleWhereFields("HldCode");

                using (CTRecordset record = queryManager.ExecuteSimpleParameters("", holidayCode))
                {
                    int recordCount = record.RecordCount;

                    if (recordCount == 0)
                    {
                        return;
                    }

                    // Move to the last line
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);

                    // The loop runs RecordCount times and advances with MoveNext at the end of
                    // each pass, so the first row is read before any move.
                    for (int i = 0; i < recordCount; i++)
                    {
                        DateTime strDate = record.Fields.Item("StrDate").Value;
                        DateTime endDate = record.Fields.Item("EndDate").Value;
                        string description = record.Fields.Item("Rmrks").Value;

                        if (strDate == endDate)
                        {
                            udo.Holidays.U_Date = strDate;
                            udo.Holidays.U_Remarks = description;

                            // Add must return 1; any other result stops the copy by throwing, and
                            // lines already added stay on the document.
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.", strDate));
                            }
                        }
                        else
                        {
                            List<DateTime> bufferDates = new List<DateTime>();

                            // The end date is inclusive. An end date earlier than the start date
                            // adds no lines for that row.
                            for (DateTime date = strDate; date <= endDate; date = date.AddDays(1))
                            {
                                bufferDates.Add(date);
                            }

                            foreach (DateTime date in bufferDates)
                            {
                                udo.Holidays.U_Date = date;
                                udo.Holidays.U_Remarks = description;

                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(string.Format("{0} holiday could not be added.", date));
                                }
                            }
                        }

                        record.MoveNext();
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception, and the caller in
                // OnDataSelectionAfter registers it.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Each tab sets its pane level (1 working hours, 2 exceptions, 3 holidays) and points form
        /// settings at that tab's matrix, so settings apply to the visible grid. Errors are
        /// registered instead of rethrown.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHrsMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "WrkHExMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "HolidsMtx";
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
