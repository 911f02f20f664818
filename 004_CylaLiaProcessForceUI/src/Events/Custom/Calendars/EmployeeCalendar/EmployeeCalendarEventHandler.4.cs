/*
 * Handles UI events of the employee calendar form (form type "DORBEFEN_EmpCalendar"). It covers
 * tab switching, picking an employee, refreshing after validation, and three actions chosen from a
 * combo button: copy holidays, remove past exceptions, and replicate exceptions. Most handlers use
 * the same round trip: create an empty employee calendar through UdoFactoryClass, LoadFromForm to
 * pick up unsaved edits, change it, then LoadToForm to write it back. Holiday copying takes two
 * events. The combo handler configures the static DataSelectorForm and opens it, and
 * OnDataSelectionAfter later receives the chosen code, copies the HLD1 rows and disposes the
 * selector state.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.DataSelector;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using CylaLia.Core.UI.Attributes;
using System;
using DateTime = System.DateTime;
using CylaLia.ProcessForce.API.Core;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.EmployeeCalendar
{
    /// <summary>
    /// The same form type string is checked again in HandleEvent and OnDataSelectionAfter.
    /// </summary>
    [EnableEvent("DORBEFEN_EmpCalendar")]
    class EmployeeCalendarEventHandler : ApplicationItemEvent
    {
        public EmployeeCalendarEventHandler()
        {
            // Only changes in these four items trigger the form refresh in OnValidateAfter;
            // changes to other items are ignored there.
            validatingControls = new System.Collections.Generic.List<string>();
            validatingControls.Add("EmpIdTbx");
            validatingControls.Add("WrkHrsMtx");
            validatingControls.Add("WrkHExMtx");
            validatingControls.Add("HolidsMtx");
        }


		public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
		{
            // Re-enables the menu with UID 1283 once the form has closed.
            itemEvent.CurrentForm.EnableMenu("1283", true);
		}


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form=itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            // A choose-from-list can end with no selection, and then the form is left unchanged.
            if (cflEvent != null && cflEvent.SelectedObjects != null &&
                cflEvent.SelectedObjects.Rows.Count > 0)
            {
                if (cflEvent.ChooseFromListUID == "CFL_EmployeeId")
                {
                    IEmployeeCalendar calendar =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ProcessForceEmployeeCalendar);
                    (calendar as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    var empCalendar = calendar;
                    // Only the first selected row is used, and the unboxing cast requires the
                    // "empID" value to be an int.
                    empCalendar.U_EmployeeId = (int) cflEvent.SelectedObjects.GetValue("empID", 0);
                    (calendar as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    // Changing the employee switches the form to update mode so the change can be
                    // saved; a form still in add mode stays in add mode.
                    if (form.Mode != BoFormMode.fm_ADD_MODE) form.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

		public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
		{
            // Every item press is forwarded, and SwitchFolder ignores every item except the three
            // tab UIDs.
            SwitchFolder(itemEvent);          
		}
        

        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the combo selection really changed and only for the "YouCanBtn" item.
            if (itemEvent.ItemUID == "YouCanBtn" && itemEvent.ItemChanged)
            {
                var form = itemEvent.CurrentForm;
                ButtonCombo youCanButtonCombo = ((ButtonCombo)(form.Items.Item("YouCanBtn").Specific));
                try
                {
                    // The values "CH", "RE" and "CW" select the three actions; any other value
                    // does nothing except the caption reset in finally.
                    string selectedValue = youCanButtonCombo.Selected.Value.Trim();
                    if (selectedValue == "CH")
                    {
                        #region add holidays
                        //the add holidays option
                        try
                        {
                            IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ProcessForceEmployeeCalendar);
                            // DataSelectorForm is configured through static properties before
                            // LoadForm, and FormUid records which calendar form receives the
                            // result in OnDataSelectionAfter.
                            DataSelectorForm.FormUid = FormUID;
                            // The non-MSSQL query quotes identifiers with double quotes; the blank
                            // first column gets width 0 in GridWidths, so only the holiday code is
                            // visible.
                            DataSelectorForm.DataTable = ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MSSQL ? "SELECT '' AS Empty, HldCode FROM OHLD" : "SELECT '' AS \"Empty\", \"HldCode\" FROM OHLD";
                            DataSelectorForm.Title = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_SelectHolidays");
                            DataSelectorForm.GridCaptions = new string[] { "", CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_HolidayCode") };
                            DataSelectorForm.GridWidths = new int[] { 0, 375 };
                            FormDispatcher.Dispatch("DataSelector").LoadForm();
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                        }
                        #endregion
                    }

                    else if (selectedValue == "RE")
                    {
                        #region remove exceptions

                        IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ProcessForceEmployeeCalendar);

                        (calendar as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                        // Walks backwards so that deleting a row does not shift the indexes still
                        // to be visited; with three rows, deleting index 2 leaves indexes 1 and 0
                        // in place.
                        for (int i = calendar.WorkingHoursExceptions.Count - 1; i >= 0; i--)
                        {
                            calendar.WorkingHoursExceptions.SetCurrentLine(i);

                            // Compares only the date part with the company date: rows dated
                            // earlier are removed, rows on or after that date are kept.
                            if(calendar.WorkingHoursExceptions.U_Date.Date < ConnectionHolder.GetCompanyDate(""))
                            {
                                calendar.WorkingHoursExceptions.DelRowAtPos(i);
                            }
                        }

                        (calendar as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                        #endregion

                    }
                    else if (selectedValue == "CW")
                    {
                        #region replicate exceptions

                        DateTime date;
                        try
                        {
                            // TillDate is expected as eight digits yyyyMMdd. Inserting at 6 first
                            // keeps position 4 valid, so "yyyyMMdd" becomes "yyyyMM-dd" and then
                            // "yyyy-MM-dd" before parsing.
                            date = DateTime.Parse(form.DataSources.UserDataSources.Item("TillDate").ValueEx.Insert(6, "-").Insert(4, "-"));
                            // The two extreme values are rejected explicitly; text that fails to
                            // parse reaches the catch below and shows the same message.
                            if (date == DateTime.MinValue || date == DateTime.MaxValue)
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
                            IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ProcessForceEmployeeCalendar);

                            (calendar as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                            // The replicator is given the calendar and the till date, and
                            // Replicate then receives the same calendar; the result is written
                            // back to the form.
                            WorkingDaysExceptionsReplicator replicator = new WorkingDaysExceptionsReplicator(calendar, date);

                            replicator.Replicate(calendar);

                            (calendar as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.RegisterError(ex.Message, true, ex);
                            // The error is both logged and shown in the status bar, and the outer
                            // catch is not reached.
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_EmployeeCalendar_WorkingDaysExceptionsReplicationError", ex.Message);
                        }
                        #endregion
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs after every path, including the early returns on an invalid date, so
                    // the combo always shows its button caption again.
                    youCanButtonCombo.Caption = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendar_YouCanAlsoButton");
                }

            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form=itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown. While it is positive, each matrix load event is
                // cancelled and the count drops by one, so a value of 2 cancels the next two
                // loads. An empty or non-numeric value throws here, the exception is swallowed,
                // and the event proceeds.
                int count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (count > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form=itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // Loading from the form and straight back refreshes the displayed values through
                // the calendar document; freezing suppresses redraws, and finally unfreezes even
                // after an error.
                IEmployeeCalendar calendar = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ProcessForceEmployeeCalendar);
                try
                {
                    form.Freeze(true);
                    (calendar as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (calendar as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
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
            // Runs only when a selector form UID is held and the target form is an employee
            // calendar form.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUid).TypeEx == "DORBEFEN_EmpCalendar")
            {
                var form = ConnectionHolder.Application.Forms.Item(FormUid);
                try
                {
                    form.Freeze(true);

                    // Only the first entry, the lowest key of the sorted list, is used; an empty
                    // selection copies nothing but still reaches the dispose calls in finally.
                    if (data.Count > 0 && data[data.Keys[0]].Count > 0)
                    {
                        IEmployeeCalendar calendar =
                            UdoFactoryClass.CreateDocument(string.Empty,
                                ProcessForce.API.Core.ObjectTypes.ProcessForceEmployeeCalendar);
                        (calendar as ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                        // Errors from CopyHolidays arrive here wrapped, are logged, and leave the
                        // form unchanged because LoadToForm is skipped.
                        CopyHolidays((string) data[data.Keys[0]]["HldCode"], calendar);
                        
                        (calendar as ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    // Both selector holders are disposed after each selection, so the next "CH"
                    // action starts from fresh settings.
                    DataSelectorForm.Dispose();
                    DataSelectorHolder.Dispose();
      
                }
            }
        }

        /// <summary>
        /// Events from every other form type are filtered out here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // custom form def on the event enabling
            return itemEvent.FormTypeEx == "DORBEFEN_EmpCalendar";
        }

        /// <summary>
        /// Returns silently on an empty code or a null calendar. Each HLD1 row of the code yields
        /// one Holidays line per day from StrDate to EndDate inclusive, all with that row's
        /// remarks. Add must return 1 or an exception is thrown, and every failure is rethrown
        /// wrapped with the original as inner exception.
        /// </summary>
        private void CopyHolidays(string holidayCode,IEmployeeCalendar udo)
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
                QueryManager query = new QueryManager();
                query.SimpleTableName = "HLD1";
                query.SetSimpleResultFields(new string[] {"StrDate", "EndDate", "Rmrks"});
                query.SetSimpleWhereFields(new string[] {"HldCode"});
                // The single where field "HldCode" is matched to the holidayCode argument.
                using (var recordSet = query.ExecuteSimpleParameters("",holidayCode ))
                {
                    int count = recordSet.RecordCount;
                    if (count == 0)
                    {
                        return;
                    }
                    // Positions the Holidays collection on its last existing line before the loop
                    // sets values and calls Add.
                    udo.Holidays.SetCurrentLine(udo.Holidays.Count-1);
                    for (int i = 0; i < count; i++)
                    {
                        DateTime startDate = recordSet.Fields.Item("StrDate").Value;
                        DateTime endDate = recordSet.Fields.Item("EndDate").Value;
                        string remarks = recordSet.Fields.Item("Rmrks").Value;

                        // A single-day row adds one line; a range is expanded to one line per day.
                        if (startDate == endDate)
                        {
                            udo.Holidays.U_Date = startDate;
                            udo.Holidays.U_Remarks = remarks;
                            if (udo.Holidays.Add() != 1)
                            {
                                throw new Exception(string.Format("{0} holiday could not be added.",startDate));
                            }
                        }
                        else
                        {
                            List<DateTime> list=new List<DateTime>();
                            // The bound is inclusive, so a range whose end is two days after its
                            // start produces three dates.
                            for (DateTime date = startDate; date <= endDate; date=date.AddDays(1.00))
                            {
                                list.Add(date);
                            }

                            foreach (var d in list)
                            {
                                udo.Holidays.U_Date = d;
                                udo.Holidays.U_Remarks = remarks;
                                if (udo.Holidays.Add() != 1)
                                {
                                    throw new Exception(string.Format("{0} holiday could not be added.", d));
                                }
                            }
                        }
                        // Advances to the next HLD1 row; without this each pass would read the
                        // first row again.
                        recordSet.MoveNext();
                    }
                }
            }
            catch (Exception exception)
            {
                throw new Exception(string.Format("An unexpected error occurred while the list of holidays was copying: {0}",exception.Message),exception);
            }
        }

        /// <summary>
        /// When TAB pushed
        /// </summary>
        /// <param name="itemEvent"></param>
        private void SwitchFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                // Each tab shows its own pane (1, 2 or 3) and points the form settings at the
                // matrix on that pane; freezing hides the intermediate redraws.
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
                // An error is only logged, so a failed switch can leave the form frozen.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
