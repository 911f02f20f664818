/*
 * Handles item events for the employee calendar form type "DORBEFEN_EmpCalendar": tab switching,
 * employee selection, refresh on validation, and the actions of the "YouCanBtn" button combo. Most
 * handlers make the same round trip: create an empty employee calendar UDO through
 * UdoFactoryClass, fill it from the form with LoadFromForm, change it, then write it back with
 * LoadToForm. Copying holidays takes two events: the "CH" choice sets static DataSelectorForm
 * properties and opens the selector, and OnDataSelectionAfter later takes the chosen HldCode and
 * expands its HLD1 date ranges into one holiday line per day. A user data source "Load" acts as a
 * counter that blocks matrix load events while it is positive.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Interfaces;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.UI.Tools.UserDataSource;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.Core.Forms;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    [Core.UI.Attributes.EnableEvent("DORBEFEN_EmpCalendar")]
    internal class EmployeeCalendarEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Item UIDs whose changed value triggers the form refresh in OnValidateAfter; an item left
        /// out of this list is not refreshed when it changes.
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
            itemEvent.CurrentForm.EnableMenu("1283", true);
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;
            IChooseFromListEvent eventData = itemEvent.CFL_Event;
            // Nothing happens when the list was closed without a selection or the event carries no
            // selected rows.
            if (eventData != null && eventData.SelectedObjects != null && eventData.SelectedObjects.Rows.Count > 0)
            {
                if (eventData.ChooseFromListUID == "CFL_EmployeeId")
                {
                    // The bean is first filled from the form so that other unsaved edits survive
                    // the reload; only the employee id is replaced.
                    IEmployeeCalendar bean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                    (bean as UIUDOBean).LoadFromForm(activeForm);
                    // Only the empID of the first selected row is used; any further selected rows
                    // are ignored.
                    bean.U_EmployeeId = eventData.SelectedObjects.GetValue("empID", 0);
                    (bean as UIUDOBean).LoadToForm(activeForm);
                    // Outside add mode the form is switched to update mode so the changed employee
                    // counts as an edit; in add mode the mode stays as it is.
                    if (activeForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        activeForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }

        }
        /// <summary>
        /// Every item press goes to SwitchFolder, which ignores items that are not one of the three
        /// tabs.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchFolder(itemEvent);
        }

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the combo selection actually changed; the selected value picks one of
            // the "CH", "RE" or "CW" actions.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {

                SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;

                SAPbouiCOM.ButtonCombo bCombo = activeForm.Items.Item("YouCanBtn").Specific as SAPbouiCOM.ButtonCombo;
                try
                {
                    if (bCombo.Selected.Value.Trim() == "CH")
                    {
                        try
                        {
                            IEmployeeCalendar startupUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                            // The static selector properties are set before the selector form is
                            // dispatched; the chosen row arrives later through
                            // OnDataSelectionAfter.
                            DataSelectorForm.FormUid = FormUID;
                            // The SQL branch uses unquoted identifiers, while the other database
                            // type needs them in double quotes; both return an empty first column
                            // and the holiday code.
                            DataSelectorForm.DataTable = (Core.Connection.ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQL) ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            DataSelectorForm.Title = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_SelectHolidays");
                            DataSelectorForm.GridCaptions = new string[] { "", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_HolidayCode") };
                            // A width of 0 hides the empty first column, so only the holiday code
                            // shows.
                            DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            Core.UI.Forms.FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                    }
                    else if (bCombo.Selected.Value.Trim() == "RE")
                    {
                        IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                        (udo as UIUDOBean).LoadFromForm(activeForm);
                        // Rows are walked from the last to the first because DelRowAtPos shifts
                        // later rows down; walking forward would skip the row after each deletion.
                        for (int i = udo.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            udo.WorkingHoursExceptions.SetCurrentLine(i);
                            // Only exceptions dated strictly before the company date are removed;
                            // an exception on the company date itself is kept.
                            if (udo.WorkingHoursExceptions.U_Date.Date < CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate(""))
                                udo.WorkingHoursExceptions.DelRowAtPos(i);
                        }
                        (udo as UIUDOBean).LoadToForm(activeForm);
                    }
                    else if (bCombo.Selected.Value.Trim() == "CW") //replicate working days for exceptions:
                    {
                        DateTime tillDate;
                        try
                        {
                            // The "TillDate" value is taken as eight digits yyyyMMdd and becomes
                            // yyyy-MM-dd; the insert at 6 comes first so that index 4 still points
                            // into the original digits. A value that is empty, too short or not a
                            // date throws and ends in the catch below.
                            tillDate = DateTime.Parse(activeForm.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                            // A parsed minimum or maximum date is treated as no usable end date,
                            // and replication stops with the same error message.
                            if (tillDate == DateTime.MinValue || tillDate == DateTime.MaxValue)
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
                            IEmployeeCalendar empCalendarUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                            (empCalendarUDO as UIUDOBean).LoadFromForm(activeForm);
                            // The replicator works on the bean loaded from the form; its result
                            // reaches the form only if Replicate returns without throwing, because
                            // LoadToForm comes after it.
                            new WorkingDaysExceptionsReplicator(empCalendarUDO, tillDate).Replicate(empCalendarUDO);
                            (empCalendarUDO as UIUDOBean).LoadToForm(activeForm);
                        }
                        catch (Exception ex)
                        {
                            Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The caption is reset in finally, so it is restored whichever action ran and
                    // whether or not it failed.
                    bCombo.Caption = Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton");
                }

            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;
            try
            {
                // Each positive "Load" value swallows one matrix load and counts down by one; for
                // example, a value of 2 blocks the next two loads. A missing or non-numeric value
                // throws, the empty catch drops it, and the load goes ahead.
                int loadTimes = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                if (loadTimes > 0)
                {
                    SetBubbleEvent(false);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = (loadTimes - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;
            // Unchanged items and items not listed in the constructor are ignored.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                try
                {
                    // Freezing stops redraws while the form is rebuilt from the bean; the finally
                    // block unfreezes it even after an error.
                    activeForm.Freeze(true);
                    (calendar as UIUDOBean).LoadFromForm(activeForm);
                    (calendar as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSelectionAfter(string FormUid, SortedList<int, Dictionary<string, object>> data)
        {
            // Runs only while DataSelectorHolder has a form UID and the target form is an employee
            // calendar, so selections made for other form types are left alone.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_EmpCalendar")
            {
                SAPbouiCOM.Form form = Core.Connection.ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);
                    // Only the first selected row, the one with the lowest key in the sorted list,
                    // supplies the holiday code.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IEmployeeCalendar udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.EmployeeCalendar);
                        (udo as UIUDOBean).LoadFromForm(form);
                        CopyHolidays((string)data[data.Keys[0]]["HldCode"], udo);
                        (udo as UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception ex)
                {
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // The selector's static state is disposed in finally, whether or not the copy
                    // succeeded, so the next selection starts fresh.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
                }

            }
        }
        /// <summary>
        /// Restricts this handler to events raised on the employee calendar form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalendar";
        }
        /// <summary>
        /// Does nothing for an empty code, a null bean or a code without HLD1 rows; otherwise it
        /// appends one holiday line per calendar day of each range.
        /// </summary>
        private void CopyHolidays(string holidayCode, IEmployeeCalendar udo)
        {
            if (string.IsNullOrEmpty(holidayCode))
                return;
            if (udo == null)
                return;
            try
            {
                Core.DI.Database.QueryManager qManager = new Core.DI.Database.QueryManager();
                qManager.SimpleTableName = "HLD1";
                qManager.SetSimpleResultFields("StrDate", "EndDate", "Rmrks");
                qManager.SetSimpleWhereFields("HldCode");
                using (Core.DI.Database.CTRecordset recordSet = qManager.ExecuteSimpleParameters("", holidayCode))
                {
                    int recordCount = recordSet.RecordCount;
                    if (recordCount == 0)
                        return;

                    // The bean is positioned on its last holiday line before new lines are added
                    // through Add.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count - 1);
                    for (int step = 0; step < recordCount; step++)
                    {
                        DateTime date = recordSet.Fields.Item("StrDate").Value;
                        DateTime endDate = recordSet.Fields.Item("EndDate").Value;
                        string remarks = recordSet.Fields.Item("Rmrks").Value;
                        if (date == endDate)
                        {
                            udo.Holidays.U_Date = date;
                            udo.Holidays.U_Remarks = remarks;
                            // Any Add result other than 1 counts as failure and aborts the copy
                            // through the wrapping catch below.
                            if (udo.Holidays.Add() != 1)
                                throw new Exception(string.Format("{0} holiday could not be added.", date));
                        }
                        else
                        {
                            List<DateTime> holidayList = new List<DateTime>();
                            // The range includes both ends: a start and end date three days apart
                            // gives four holiday lines. An end date before the start date adds no
                            // lines.
                            for (DateTime dt = date; dt <= endDate; dt = dt.AddDays(1))
                                holidayList.Add(dt);

                            foreach (DateTime holiday in holidayList)
                            {
                                udo.Holidays.U_Date = holiday;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                    throw new Exception(string.Format("{0} holiday could not be added.", holiday));
                            }
                        }
                        // The cursor moves once per record at the end of the loop body, so reading
                        // every field above always refers to the same HLD1 row.
                        recordSet.MoveNext();
                    }

                }
            }
            catch (Exception ex)
            {
                // The wrapped exception reaches OnDataSelectionAfter, which logs it and skips
                // LoadToForm, so lines already added to the bean never reach the form.
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}", ex.Message), ex);
            }
        }
        /// <summary>
        /// Maps each tab to its matrix and pane level: working hours 1, working hour exceptions 2,
        /// holidays 3. It also points the form settings at the matrix that becomes visible.
        /// </summary>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form activeForm = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "WrkHrsTab")
                {
                    activeForm.Freeze(true);
                    activeForm.Settings.Enabled = true;
                    activeForm.Settings.MatrixUID = "WrkHrsMtx";
                    activeForm.PaneLevel = 1;
                    activeForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "WrkHExTab")
                {
                    activeForm.Freeze(true);
                    activeForm.Settings.Enabled = true;
                    activeForm.Settings.MatrixUID = "WrkHExMtx";
                    activeForm.PaneLevel = 2;
                    activeForm.Freeze(false);
                }
                else if (itemEvent.ItemUID == "HolidsTab")
                {
                    activeForm.Freeze(true);
                    activeForm.Settings.Enabled = true;
                    activeForm.Settings.MatrixUID = "HolidsMtx";
                    activeForm.PaneLevel = 3;
                    activeForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

    }
}
