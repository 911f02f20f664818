/*
 * Paints a weekly availability grid on the employee calendar form, whose matrix has 48 half-hour
 * rows and seven day columns. The static InitializeForm fills the form's Calendar data table with
 * 48 time-labelled rows and binds that table to the matrix. An instance is built from an employee
 * id or from a calendar object that is already loaded, and it reads that employee's date
 * configuration. ColorCalendar then titles the columns for the week of a given date and colors its
 * cells: background first, then a fixed Monday–Friday 08:00–17:00 block, then for each day either
 * a holiday, that date's exceptions or the weekday's working intervals. The shared _rows table
 * turns times into row indices.
 */
using CylaLia.Core.Collections;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.EmployeeCalendar.History;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.Calendars
{
    internal class EmployeeCalendarLayoutManager
    {
        private SAPbouiCOM.Form _form;
        private IEmployeeCalendar _udo;
        private EmployeeCalendarDateConfiguration _configuration;
        /// <summary>
        /// Maps each half-hour TimeRange to its 0-based row index, from 0 for 00:00–00:30 up to 47
        /// for 23:30–24:00. InitializeRows builds it once, and GetInitialRow and GetLatestRow
        /// search it.
        /// </summary>
        private Dictionary<TimeRange, int> _rows;
        /// <summary>
        /// Maps each DayOfWeek to the unique ID of its matrix column, using the same names that
        /// SetCaptions and SetBindings use.
        /// </summary>
        private Dictionary<DayOfWeek, string> _columns;

        /// <summary>
        /// One row per half hour of a day, shared by the data-table setup, the background loop and
        /// the row table. ColorRowRange and the holiday case write its last index, 47, as a
        /// literal.
        /// </summary>
        private const int _rowsCount = 48;

        /// <summary>
        /// Loads the employee's calendar object through the factory. The form must be the employee
        /// calendar view and the id must be positive, and a lookup that finds no calendar record
        /// throws CalendarDataNotFoundException.
        /// </summary>
        public EmployeeCalendarLayoutManager(SAPbouiCOM.Form form, int employeeId)
        {
            if (form == null || form.TypeEx != "DORBEFEN_EmpCalView")
            {
                throw new InvalidFormException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_InvalidFormError"));
            }
            _form = form;
            _udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.CT_OUDO_EmployeeCalendar);
            if (employeeId <= 0)
            {
                throw new InvalidEmployeeException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_InvalidEmployeeError", employeeId));
            }
            if (!_udo.GetByEmployeeId(employeeId))
            {
                throw new CalendarDataNotFoundException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_CalendarDataNotFoundError"));
            }

            // The holidays, exceptions and working days used for coloring come from this
            // configuration, not from the calendar object.
            _configuration = new EmployeeCalendarDateConfiguration(string.Empty, employeeId);
            InitializeRows();
            InitializeColumns();
        }

        /// <summary>
        /// Takes a calendar object the caller has already loaded. It is rejected when null or when
        /// its employee id is not positive, and that id then keys the date configuration.
        /// </summary>
        public EmployeeCalendarLayoutManager(SAPbouiCOM.Form form, IEmployeeCalendar udo)
        {
            if (form == null || form.TypeEx != "DORBEFEN_EmpCalView")
            {
                throw new InvalidFormException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_InvalidFormError"));
            }
            _form = form;
            if (udo == null || udo.U_EmployeeId<=0)
            {
                throw new InvalidCalendarDataException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_InvalidEmployeeCalendarDataError"));
            }
            _udo = udo;
            _configuration = new EmployeeCalendarDateConfiguration(string.Empty, _udo.U_EmployeeId);
            InitializeRows();
            InitializeColumns();
        }

        /// <summary>
        /// Colors the week that contains date, which may be any day and any time. Freezing the form
        /// stops redraws while many cell colors change, and the finally block unfreezes it even
        /// when coloring fails. Any failure, including an invalid date from GetMonday, reaches the
        /// caller as a ColoringException with the original exception inside it.
        /// </summary>
        public void ColorCalendar(DateTime date)
        {
            try
            {
                _form.Freeze(true);
                var monday = GetMonday(date);
                SetCaptions(monday);
                ColorMatrix(monday);
            }
            catch (Exception ex)
            {
                throw new ColoringException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_ColorError", ex.Message), ex);
            }
            finally
            {
                _form.Freeze(false);
            }
        }

        /// <summary>
        /// Later paints overwrite earlier ones, so the call order sets priority. Only one of the
        /// three day cases applies to a date, so a date's exceptions hide its weekday intervals,
        /// while the standard block stays visible wherever neither case paints over it.
        /// </summary>
        private void ColorMatrix(DateTime monday)
        {
            if (monday == DateTime.MinValue || monday == DateTime.MaxValue || monday.DayOfWeek != DayOfWeek.Monday)
            {
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_ProvidedDayIsNotMondayError", monday.ToString("yyyy-MM-dd")));
            }
            ColorBackground();
            ColorStandardDays(monday);
            // Runs seven times, Monday through Sunday, with d at midnight because GetMonday
            // removes the time of day.
            for (DateTime d = monday; d <= monday.AddDays(6); d = d.AddDays(1))
            {
                if (_configuration.Holidays.Contains(d))
                {
                    ColorRowRange(0, 47, d.DayOfWeek, Color.Holiday);
                }
                else if (_configuration.Exceptions.ContainsKey(d))
                {
                    foreach (var exceptionDuration in _configuration.Exceptions[d])
                    {
                        // When an interval's start or end falls in no row range, the lookup
                        // returns -1 and the interval is skipped rather than partly drawn.
                        int startRow = GetInitialRow(exceptionDuration.StartTime);
                        int endRow = GetLatestRow(exceptionDuration.EndTime);
                        if (startRow != -1 && endRow != -1)
                        {
                            ColorRowRange(startRow, endRow, d.DayOfWeek, Color.Exception);
                        }
                    }
                }
                else if (_configuration.WorkingDays.ContainsKey(d.DayOfWeek))
                {
                    foreach (var workingDay in _configuration.WorkingDays[d.DayOfWeek])
                    {
                        int startRow = GetInitialRow(workingDay.StartTime);
                        int endRow = GetLatestRow(workingDay.EndTime);
                        if (startRow != -1 && endRow != -1)
                        {
                            ColorRowRange(startRow, endRow, d.DayOfWeek, Color.WorkingDay);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Paints 08:00–17:00 on Monday to Friday only, since d runs from monday to monday plus
        /// four days, as a baseline that ColorMatrix then paints over. 08:00 starts row 16
        /// (08:00–08:30).
        /// </summary>
        private void ColorStandardDays(DateTime monday)
        {
            if (monday == DateTime.MinValue || monday == DateTime.MaxValue || monday.DayOfWeek != DayOfWeek.Monday)
            {
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_ProvidedDayIsNotMondayError", monday.ToString("yyyy-MM-dd")));
            }

            int startRow = GetInitialRow(new TimeSpan(8, 0, 0));
            int endRow = GetLatestRow(new TimeSpan(17, 0, 0));
            if (startRow != -1 && endRow != -1)
            {
                for (DateTime d = monday; d <= monday.AddDays(4); d = d.AddDays(1))
                {
                    ColorRowRange(startRow, endRow, d.DayOfWeek, Color.StandardDay);
                }
            }
        }
        /// <summary>
        /// Resets all 48 matrix rows, counted from 1, to one fixed background color, which clears
        /// colors left from a week shown earlier.
        /// </summary>
        private void ColorBackground()
        {
            var matrix = _form.Items.Item("Calendar").Specific as SAPbouiCOM.Matrix;
            for (int i = 1; i <= _rowsCount; i++)
            {
                matrix.CommonSetting.SetRowBackColor(i, 16576483);
            }
        }
        /// <summary>
        /// Finds the row where an interval starts by scanning the ranges from last to first and
        /// returning the first one that contains time, or -1 if none does. If CheckTimeBetweenRange
        /// accepts both ends of a range, 08:00 matches row 15 (07:30–08:00) and row 16
        /// (08:00–08:30), and the backward scan picks 16.
        /// </summary>
        private int GetInitialRow(TimeSpan time)
        {
            int row = -1;
            foreach (var range in _rows.Keys.Reverse())
            {
                if (range.CheckTimeBetweenRange(time))
                {
                    row = _rows[range];
                    break;
                }
            }
            return row;
        }
        /// <summary>
        /// Works like GetInitialRow, but for interval ends: the forward scan returns the lowest
        /// matching row. With ends counted in both ranges, 17:00 resolves to row 33 (16:30–17:00)
        /// rather than 34, so the interval does not spill into the next slot.
        /// </summary>
        private int GetLatestRow(TimeSpan time)
        {
            int row = -1;
            foreach (var range in _rows.Keys)
            {
                if (range.CheckTimeBetweenRange(time))
                {
                    row = _rows[range];
                    break;
                }
            }
            return row;
        }
        /// <summary>
        /// Colors the inclusive 0-based rows initRow to lastRow in the day's column. A span that
        /// starts below 0 or ends above 47 is skipped entirely, and initRow greater than lastRow
        /// colors nothing.
        /// </summary>
        private void ColorRowRange(int initRow, int lastRow, DayOfWeek day, Color color)
        {
            if (initRow < 0 || lastRow > 47)
            {
                return;
            }
            // DayOfWeek numbers Sunday as 0, so Sunday is moved to 7, which gives Monday 1 through
            // Sunday 7.
            int column = (int)day == 0 ? 7 : (int)day;
            var matrix = _form.Items.Item("Calendar").Specific as SAPbouiCOM.Matrix;
            // Matrix rows are counted from 1, so row index 0 becomes matrix row 1.
            for (int i = initRow + 1; i <= lastRow + 1; i++)
            {
                matrix.CommonSetting.SetCellBackColor(i, column, (int)color);
            }
        }
        /// <summary>
        /// Titles the time column, and gives each day column its translated name plus that day's
        /// date as day and full month name; Wednesday, for example, takes monday.AddDays(2).
        /// </summary>
        private void SetCaptions(DateTime monday)
        {
            if (monday == DateTime.MinValue || monday == DateTime.MaxValue || monday.DayOfWeek != DayOfWeek.Monday)
            {
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_ProvidedDayIsNotMondayError", monday.ToString("yyyy-MM-dd")));
            }
            var matrix = (SAPbouiCOM.Matrix)_form.Items.Item("Calendar").Specific;
            matrix.Columns.Item("Time").TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_TimeColumn");
            matrix.Columns.Item("Monday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_MondayColumn"), monday.ToString("dd MMMM"));
            matrix.Columns.Item("Tuesday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_TuesdayColumn"), monday.AddDays(1).ToString("dd MMMM"));
            matrix.Columns.Item("Wednesday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_WednesdayColumn"), monday.AddDays(2).ToString("dd MMMM"));
            matrix.Columns.Item("Thursday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_ThursdayColumn"), monday.AddDays(3).ToString("dd MMMM"));
            matrix.Columns.Item("Friday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_FridayColumn"), monday.AddDays(4).ToString("dd MMMM"));
            matrix.Columns.Item("Saturday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_SaturdayColumn"), monday.AddDays(5).ToString("dd MMMM"));
            matrix.Columns.Item("Sunday").TitleObject.Caption = String.Format("{0} - {1}", Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_SundayColumn"), monday.AddDays(6).ToString("dd MMMM"));
        }
        /// <summary>
        /// Builds the half-hour ranges. Each start reads hours before the increment on odd rows
        /// inside the end argument, so i = 0 gives 00:00–00:30, i = 1 gives 00:30–01:00 and moves
        /// hours to 1, and i = 2 gives 01:00–01:30, up to i = 47 at 23:30–24:00.
        /// </summary>
        private void InitializeRows()
        {
            _rows = new Dictionary<TimeRange, int>();
            int hours = 0;
            for (int i = 0; i < _rowsCount; i++)
            {
                _rows.Add(new TimeRange(new TimeSpan(hours, (i % 2) == 0 ? 0 : 30, 0), new TimeSpan((i % 2) == 1 ? ++hours : hours, (i % 2) == 0 ? 30 : 0, 0)), i);
            }
        }
        private void InitializeColumns()
        {
            _columns = new Dictionary<DayOfWeek, string>();
            _columns.Add(DayOfWeek.Monday, "Monday");
            _columns.Add(DayOfWeek.Tuesday, "Tuesday");
            _columns.Add(DayOfWeek.Wednesday, "Wednesday");
            _columns.Add(DayOfWeek.Thursday, "Thursday");
            _columns.Add(DayOfWeek.Friday, "Friday");
            _columns.Add(DayOfWeek.Saturday, "Saturday");
            _columns.Add(DayOfWeek.Sunday, "Sunday");
        }

        /// <summary>
        /// Steps back one day at a time until it reaches Monday, at most six steps; a Sunday, for
        /// example, goes back six days. It then drops the time of day, so the result is at
        /// midnight. MinValue and MaxValue are rejected before the loop.
        /// </summary>
        public static DateTime GetMonday(DateTime date)
        {
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
            {
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_InvalidDateError", date.ToString("yyyy-MM-dd")));
            }
            while (date.DayOfWeek != DayOfWeek.Monday)
            {
                date = date.AddDays(-1);
            }
            return date.Date;
        }
        /// <summary>
        /// Prepares the form before any coloring: coloring uses matrix rows 1 to 48, which exist
        /// only after this method loads the 48 data-table rows. A form of another type is left
        /// untouched and false is returned, and any failure in the SAP UI calls becomes an
        /// InitializationException.
        /// </summary>
        public static bool InitializeForm(SAPbouiCOM.Form form)
        {
            if (form == null || form.TypeEx != "DORBEFEN_EmpCalView")
            {
                return false;
            }
            try
            {
                var dataTable = form.DataSources.DataTables.Item("Calendar");
                // Clearing first keeps the table at exactly 48 rows if the form is initialized
                // again.
                dataTable.Rows.Clear();
                dataTable.Rows.Add(_rowsCount);
                SetTimeCaptions(dataTable);
                SetBindings(form);
                return true;
            }
            catch (Exception ex)
            {
                throw new InitializationException(Translation.GetTranslatedMessage("DORBEFEN_EmployeeCalendarView_InitializationError", ex.Message), ex);
            }
        }

        /// <summary>
        /// Writes HH:mm labels that match the row ranges. hours grows after each odd row, so row 18
        /// reads 09:00 and row 19 reads 09:30, with a leading zero below 10.
        /// </summary>
        private static void SetTimeCaptions(SAPbouiCOM.DataTable dataTable)
        {
            int hours = 0;
            for (int i = 0; i < _rowsCount; i++)
            {
                dataTable.SetValue("Time", i, String.Format("{0}{1}:{2}", hours < 10 ? "0" : "", hours, (i % 2) == 0 ? "00" : "30"));
                if ((i % 2) == 1)
                {
                    hours++;
                }
            }
        }
        /// <summary>
        /// Binds each matrix column to the column of the same name in the Calendar data table.
        /// LoadFromDataSourceEx then copies the table's rows into the matrix, which gives the
        /// matrix its 48 rows.
        /// </summary>
        private static void SetBindings(SAPbouiCOM.Form form)
        {
            var matrix = (SAPbouiCOM.Matrix)form.Items.Item("Calendar").Specific;
            matrix.Columns.Item("Time").DataBind.Bind("Calendar", "Time");
            matrix.Columns.Item("Monday").DataBind.Bind("Calendar", "Monday");
            matrix.Columns.Item("Tuesday").DataBind.Bind("Calendar", "Tuesday");
            matrix.Columns.Item("Wednesday").DataBind.Bind("Calendar", "Wednesday");
            matrix.Columns.Item("Thursday").DataBind.Bind("Calendar", "Thursday");
            matrix.Columns.Item("Friday").DataBind.Bind("Calendar", "Friday");
            matrix.Columns.Item("Saturday").DataBind.Bind("Calendar", "Saturday");
            matrix.Columns.Item("Sunday").DataBind.Bind("Calendar", "Sunday");
            matrix.LoadFromDataSourceEx(true);
        }
    }
}
