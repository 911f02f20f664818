/*
 * Paints one week of a resource's calendar onto the "Calendar" matrix of an SAP Business One form,
 * with one column per weekday and 48 half-hour rows. The static InitializeForm fills the bound
 * data table with 48 time-labelled rows and binds the matrix columns to it. An instance, built
 * from the form and either a resource code or a calendar object, then colours a chosen week
 * through ColorCalendar. Colouring freezes the form, reloads standard hours from a user table,
 * writes dated column captions and paints layers in order: background, standard Monday to Friday
 * hours, then each day's holiday, exception or working-day ranges. Times are mapped to matrix rows
 * through a dictionary of half-hour ranges built at construction.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar.History;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.Tools.Calendars
{
    /// <summary>
    /// Holds the form, the resource's date configuration and the time-to-row lookup for one
    /// resource, so one instance can recolour several weeks in turn.
    /// </summary>
    internal class ResourceCalendarLayoutManager
    {
        #region Private Fields
        /// <summary>
        /// Every entry point checks the form's TypeEx against this value, so the class works only
        /// on forms of this type.
        /// </summary>
        private const string _ownFormTypeEx = "DORBEFEN_RscCalView";
        private const string _mondayColumnUID = "Monday";
        private const string _tuesdayColumnUID = "Tuesday";
        private const string _wednesdayColumnUID = "Wednesday";
        private const string _thursdayColumnUID = "Thursday";
        private const string _fridayColumnUID = "Friday";
        private const string _saturdayColumnUID = "Saturday";
        private const string _sundayColumnUID = "Sunday";
        private Form _form;
        private IResourceCalendar _udo;
        private ResourceCalendarDateConfiguration _configuration;
        /// <summary>
        /// Maps each half-hour TimeRange to its zero-based row index, 0 to 47; matrix rows are
        /// one-based, so index 0 is matrix row 1.
        /// </summary>
        private Dictionary<TimeRange, int> _rows;
        /// <summary>
        /// Maps each weekday to the UID of its matrix column.
        /// </summary>
        private Dictionary<DayOfWeek, string> _columns;
        /// <summary>
        /// One row per half hour of a day: 24 hours times 2 gives 48.
        /// </summary>
        private const int _rowsCount = 48;
        /// <summary>
        /// Keyed by weekday; each list holds the start time at index 0 and the end time at index 1.
        /// Rebuilt on every ColorCalendar call and holds Monday to Friday only.
        /// </summary>
        private Dictionary<DayOfWeek, List<TimeSpan>> StandardHoursDefinition = new Dictionary<DayOfWeek, List<TimeSpan>>(1);
        #endregion
        #region Constructors
        /// <summary>
        /// Constructs a Resource Calendar Layout manager for resource calendar forms.
        /// </summary>
        /// <param name="form">SAP Business One User Interface Form to get the Resource Calendar for.</param>
        /// <param name="resourceCode">Code of the resource to get the calendar for.</param>
        public ResourceCalendarLayoutManager(Form form, string resourceCode)
        {
            // Validation runs before anything is stored, so a failed check leaves no half-built
            // instance.
            if (form == null || form.TypeEx != _ownFormTypeEx)
                throw new InvalidFormException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_InvalidFormError"));

            _form = form;
            // An empty calendar document is created first and then filled by GetByResourceCode
            // below.
            _udo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.RscCalendar);

            if (string.IsNullOrEmpty(resourceCode))
                throw new InvalidResourceException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_InvalidResourceError", resourceCode));
            
            // A false result means no calendar exists for this resource code, which is reported as
            // missing calendar data.
            if (!_udo.GetByResourceCode(resourceCode))
                throw new CalendarDataNotFoundException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_CalendarDataNotFoundError"));
            
            // Holds the holidays, date exceptions and weekday working ranges that ColorMatrix
            // reads.
            _configuration = new ResourceCalendarDateConfiguration(String.Empty, resourceCode);

            // Both lookups must be built before any colouring, since GetInitialRow, GetLatestRow
            // and ColorStandardDays read _rows.
            InitializeRows();
            InitializeColumns();
        }

        /// <summary>
        /// Constructs a Resource Calendar Layout manager for resource calendar forms.
        /// </summary>
        /// <param name="form">SAP Business One User Interface Form to get the Resource Calendar for.</param>
        /// <param name="udo">Resource Calendar User Defined Object.</param>
        public ResourceCalendarLayoutManager(Form form, IResourceCalendar udo)
        {
            if (form == null || form.TypeEx != _ownFormTypeEx)
                throw new InvalidFormException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_InvalidFormError"));

            _form = form;

            // The calendar must name a resource, because the date configuration below is loaded
            // from its resource code.
            if (udo == null || string.IsNullOrEmpty(udo.U_ResourceCode))
                throw new InvalidCalendarDataException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_InvalidResourceCalendarDataError"));

            _udo = udo;
            _configuration = new ResourceCalendarDateConfiguration(String.Empty, _udo.U_ResourceCode);

            InitializeRows();
            InitializeColumns();
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Colors the calendar for the week of the given date.
        /// </summary>
        /// <param name="date">Date for the week to color.</param>
        public void ColorCalendar(DateTime date)
        {
            try
            {
                // Freezing suspends redrawing while hundreds of cells are recoloured one at a
                // time.
                _form.Freeze(true);
                // Standard hours are read again on each call, so edits to the stored record appear
                // on the next colouring.
                RetrieveStandardHours();
                // Any date in the week is normalised to that week's Monday at midnight, which
                // SetCaptions and ColorMatrix both require.
                var monday = GetMonday(date);
                SetCaptions(monday);
                ColorMatrix(monday);
            }
            catch (Exception ex)
            {
                // Any failure, including the validation exceptions of the helpers, reaches the
                // caller wrapped in one ColoringException whose message carries the inner message.
                throw new ColoringException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ColorError", ex.Message), ex);
            }
            finally
            {
                // Runs on success and on failure, so the form is never left frozen.
                _form.Freeze(false);
            }
        }

        #endregion

        private void RetrieveStandardHours()
        {
            CylaLia.Core.DI.Database.QueryManager qm = new CylaLia.Core.DI.Database.QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSH";
            qm.SetSimpleResultFields(new string[] {"U_MondayStart", "U_MondayEnd", "U_TuesdayStart", "U_TuesdayEnd", "U_WednesdayStart", "U_WednesdayEnd", "U_ThursdayStart", "U_ThursdayEnd", "U_FridayStart", "U_FridayEnd"});
            qm.SetSimpleWhereFields(new string[] { "Code" });
            using (CylaLia.Core.DI.Database.CTRecordset rs = qm.ExecuteSimpleParameters("", "00000001" ))
            {
                // With no stored record, each weekday falls back to 8:00 to 17:00.
                if (rs.RecordCount == 0)
                {
                    // Clearing first keeps repeated calls from throwing on a duplicate key when
                    // the weekdays are added again.
                    StandardHoursDefinition.Clear();
                    StandardHoursDefinition.Add(DayOfWeek.Monday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Monday].Add(new TimeSpan(8, 0, 0));
                    StandardHoursDefinition[DayOfWeek.Monday].Add(new TimeSpan(17, 0, 0));
                    StandardHoursDefinition.Add(DayOfWeek.Tuesday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Tuesday].Add(new TimeSpan(8, 0, 0));
                    StandardHoursDefinition[DayOfWeek.Tuesday].Add(new TimeSpan(17, 0, 0));
                    StandardHoursDefinition.Add(DayOfWeek.Wednesday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Wednesday].Add(new TimeSpan(8, 0, 0));
                    StandardHoursDefinition[DayOfWeek.Wednesday].Add(new TimeSpan(17, 0, 0));
                    StandardHoursDefinition.Add(DayOfWeek.Thursday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Thursday].Add(new TimeSpan(8, 0, 0));
                    StandardHoursDefinition[DayOfWeek.Thursday].Add(new TimeSpan(17, 0, 0));
                    StandardHoursDefinition.Add(DayOfWeek.Friday , new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Friday].Add(new TimeSpan(8, 0, 0));
                    StandardHoursDefinition[DayOfWeek.Friday].Add(new TimeSpan(17, 0, 0));
                }
                else
                {
                    StandardHoursDefinition.Clear();
                    StandardHoursDefinition.Add(DayOfWeek.Monday, new List<TimeSpan>(1));
                    // Each field value is passed as a string to the conversion helper, which turns
                    // the stored time number into a TimeSpan.
                    StandardHoursDefinition[DayOfWeek.Monday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_MondayStart").Value.ToString()));
                    StandardHoursDefinition[DayOfWeek.Monday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_MondayEnd").Value.ToString()));
                    StandardHoursDefinition.Add(DayOfWeek.Tuesday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Tuesday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_TuesdayStart").Value.ToString()));
                    StandardHoursDefinition[DayOfWeek.Tuesday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_TuesdayEnd").Value.ToString()));
                    StandardHoursDefinition.Add(DayOfWeek.Wednesday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Wednesday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_WednesdayStart").Value.ToString()));
                    StandardHoursDefinition[DayOfWeek.Wednesday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_WednesdayEnd").Value.ToString()));
                    StandardHoursDefinition.Add(DayOfWeek.Thursday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Thursday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_ThursdayStart").Value.ToString()));
                    StandardHoursDefinition[DayOfWeek.Thursday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_ThursdayEnd").Value.ToString()));
                    StandardHoursDefinition.Add(DayOfWeek.Friday, new List<TimeSpan>(1));
                    StandardHoursDefinition[DayOfWeek.Friday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_FridayStart").Value.ToString()));
                    StandardHoursDefinition[DayOfWeek.Friday].Add(CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.ConvertTimeAsNumberToTimeSpanObject(rs.Fields.Item("U_FridayEnd").Value.ToString()));

                }
            }

        }

        #region Private Methods
        /// <summary>
        /// Clears and then colors entire matrix.
        /// </summary>
        /// <param name="monday">Monday of the week.</param>
        private void ColorMatrix(DateTime monday)
        {
            // ColorMatrix, ColorStandardDays and SetCaptions each repeat this check because they
            // count columns from the given day and would shift every date if it were not a Monday.
            if (monday == DateTime.MinValue || monday == DateTime.MaxValue || monday.DayOfWeek != DayOfWeek.Monday)
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ProvidedDayIsNotMondayError", monday.ToString("yyyy-MM-dd")));

            // Every row is reset to the background colour first, so colours from a previously
            // shown week do not remain.
            ColorBackground();
                       
            // Standard hours are painted before the resource's own ranges, so holidays, exceptions
            // and working days paint over them wherever they overlap.
            ColorStandardDays(monday);

            // Runs seven times, Monday through Sunday, with each day at midnight so it can be
            // compared with the configured dates.
            for (var day = monday; day <= monday.AddDays(6); day = day.AddDays(1))
            {
                // The branches are exclusive in this order: a holiday colours the whole column and
                // hides any exception or working range, and an exception date hides the weekday's
                // usual working ranges.
                if (_configuration.Holidays.Contains(day))
                {
                    ColorRowRange(0, _rowsCount - 1, day.DayOfWeek, Color.Holiday);
                }
                else if (_configuration.Exceptions.ContainsKey(day))
                {
                    foreach (var range in _configuration.Exceptions[day])
                    {
                        // The start time uses the later matching row and the end time the earlier
                        // one, so a range of 8:00 to 12:00 fills whole half-hour rows from the
                        // 8:00 row up to the row that ends at 12:00.
                        var initialRow = GetInitialRow(range.StartTime);
                        var lastRow = GetLatestRow(range.EndTime);
                        // A range whose start or end matches no row is skipped, not clipped.
                        if (initialRow != -1 && lastRow != -1)
                            ColorRowRange(initialRow, lastRow, day.DayOfWeek, Color.Exception);
                    }
                }
                else if (_configuration.WorkingDays.ContainsKey(day.DayOfWeek))
                {
                    foreach (var range in _configuration.WorkingDays[day.DayOfWeek])
                    {
                        var initialRow = GetInitialRow(range.StartTime);
                        var lastRow = GetLatestRow(range.EndTime);
                        if (initialRow != -1 && lastRow != -1)
                            ColorRowRange(initialRow, lastRow, day.DayOfWeek, Color.WorkingDay);
                    }
                }

            }

            
        }

        /// <summary>
        /// Paints each weekday's standard hours from StandardHoursDefinition; Saturday and Sunday
        /// have no standard hours and are left alone.
        /// </summary>
        private void ColorStandardDays(DateTime monday)
        {
            if (monday == DateTime.MinValue || monday == DateTime.MaxValue || monday.DayOfWeek != DayOfWeek.Monday)
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ProvidedDayIsNotMondayError", monday.ToString("yyyy-MM-dd")));


            // Five iterations, Monday to Friday, which are the only days StandardHoursDefinition
            // holds.
            for (var day = monday; day <= monday.AddDays(4); day = day.AddDays(1))
            {
                var initialRow = GetInitialRow(StandardHoursDefinition[day.DayOfWeek][0]);
                // An end time whose hour part is 0, such as midnight, is read as running to the
                // end of the day, so the range reaches the last row, 47, instead of being looked
                // up.
                var lastRow = StandardHoursDefinition[day.DayOfWeek][1].Hours== 0 ? _rows.Last().Value :  GetLatestRow(StandardHoursDefinition[day.DayOfWeek][1]);
                if (initialRow != -1 && lastRow != -1)
                    ColorRowRange(initialRow, lastRow, day.DayOfWeek, Color.StandardDay);
            }
        }

        /// <summary>
        /// Colors background of all rows with the background color. 
        /// </summary>
        private void ColorBackground()
        {
            // The cast gives null if the item is not a matrix, and the loop below would then
            // throw.
            var matrix = _form.Items.Item("Calendar").Specific as Matrix;
            // Matrix rows are one-based, so rows 1 to 48 cover every half hour.
            for (var row = 1; row <= _rowsCount; row++)
                 matrix.CommonSetting.SetRowBackColor(row, (int)Color.Background);
        }

        /// <summary>
        /// Gets the first row that includes the given time.
        /// </summary>
        /// <param name="time">Time to look for in the rows.</param>
        /// <returns>-1 if no row includes the given time or the number of the row that includes the given time.</returns>
        private int GetInitialRow(TimeSpan time)
        {
            // -1 is the "not found" result that the callers test before colouring.
            var row = -1;
            // Rows are searched from the end of the dictionary, the latest half hour first, so a
            // time lying on the border of two adjacent ranges resolves to the later row.
            foreach (var entry in _rows.Keys.Reverse())
                if (entry.CheckTimeBetweenRange(time))
                {
                    row = _rows[entry];
                    break;
                }
            return row;
        }

        /// <summary>
        /// Gets the latest row that includes the given time.
        /// </summary>
        /// <param name="time">Time to look for in the rows.</param>
        /// <returns>-1 if no row includes the given time or the number of the row that includes the given time.</returns>
        private int GetLatestRow(TimeSpan time)
        {
            var row = -1;
            // Searching forward resolves a border time to the earlier row, the opposite of
            // GetInitialRow, so an end time of 12:00 lands on the 11:30 to 12:00 row.
            foreach (var entry in _rows.Keys)
                if (entry.CheckTimeBetweenRange(time))
                {
                    row = _rows[entry];
                    break;
                }

            return row;
        }
        /// <summary>
        /// Colors background of specified row range and the corresponding day.
        /// </summary>
        /// <param name="initRow">Initial row of the range.</param>
        /// <param name="lastRow">Last row of the range.</param>
        /// <param name="day">Day of the week for the row range.</param>
        /// <param name="color"><see cref="Color"/> to color the range.</param>
        private void ColorRowRange(int initRow, int lastRow, DayOfWeek day, Color color)
        {
            // An index outside 0 to 47 stops the call quietly; when initRow is greater than
            // lastRow the loop below colours nothing.
            if (initRow < 0 || lastRow > _rowsCount - 1) return;

            // DayOfWeek numbers Sunday as 0 and Monday to Saturday as 1 to 6; Sunday is moved to
            // 7, the last column, matching a Monday-first layout. For example, Wednesday gives
            // column 3.
            var column = day == DayOfWeek.Sunday ? 7 : (int)day;
            var matrix = _form.Items.Item("Calendar").Specific as Matrix;
            // Zero-based row indexes become one-based matrix rows, so indexes 16 to 23 colour
            // matrix rows 17 to 24.
            for (int row = initRow + 1; row <= lastRow + 1; row++)
                matrix.CommonSetting.SetCellBackColor(row, column, (int)color);
        }

        /// <summary>
        /// Sets the caption of the columns to show the day and the date.
        /// </summary>
        /// <param name="monday">Date of monday for the calendar being shown.</param>
        private void SetCaptions(DateTime monday)
        {
            // The captions count dates forward from this day, so anything other than a Monday
            // would label the columns with the wrong dates.
            if (monday == DateTime.MinValue || monday == DateTime.MaxValue || monday.DayOfWeek != DayOfWeek.Monday)
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ProvidedDayIsNotMondayError", monday.ToString("yyyy-MM-dd")));

            Matrix matrix = _form.Items.Item("Calendar").Specific;
            matrix.Columns.Item("Time").TitleObject.Caption = Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_TimeColumn");
            // Each header shows the translated day name, the two-digit day of month and the month
            // name, as in "Monday - 05 " followed by the month.
            matrix.Columns.Item("Monday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_MondayColumn")} - {monday.ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday)}";
            matrix.Columns.Item("Tuesday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_TuesdayColumn")} - {monday.AddDays(1).ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday.AddDays(1))}";
            matrix.Columns.Item("Wednesday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_WednesdayColumn")} - {monday.AddDays(2).ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday.AddDays(2))}";
            matrix.Columns.Item("Thursday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_ThursdayColumn")} - {monday.AddDays(3).ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday.AddDays(3))}";
            matrix.Columns.Item("Friday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_FridayColumn")} - {monday.AddDays(4).ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday.AddDays(4))}";
            matrix.Columns.Item("Saturday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_SaturdayColumn")} - {monday.AddDays(5).ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday.AddDays(5))}";
            matrix.Columns.Item("Sunday").TitleObject.Caption = $"{Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_SundayColumn")} - {monday.AddDays(6).ToString("dd")} {API.Tools.Converters.DateTimeConverter.GetMonthName(monday.AddDays(6))}";
           
        }

        /// <summary>
        /// Initializes rows dictionary.
        /// </summary>
        private void InitializeRows()
        {
            // Ranges run 0:00 to 0:30, 0:30 to 1:00 and so on; tempHours rises only on odd rows,
            // after each hour's second half.
            _rows = new Dictionary<TimeRange, int>();
            var tempHours = 0;
            for (var i = 0; i < _rowsCount; i++)
            {
                // For i = 1 the range is 0:30 to 1:00, because the end hour is pre-incremented;
                // for i = 47 it is 23:30 to a 24-hour TimeSpan, that is one full day.
                _rows.Add(
                    new TimeRange(new TimeSpan(tempHours, i % 2 == 0 ? 0 : 30, 0),
                                  new TimeSpan(i % 2 == 0 ? tempHours : ++tempHours, i % 2 == 0 ? 30 : 0, 0)),
                    i);
            }
        }

        /// <summary>
        /// Initializes columns dictionary.
        /// </summary>
        private void InitializeColumns()
        {
            // Each weekday is mapped to its column UID constant.
            _columns = new Dictionary<DayOfWeek, string>();
            _columns.Add(DayOfWeek.Monday, _mondayColumnUID);
            _columns.Add(DayOfWeek.Tuesday, _tuesdayColumnUID);
            _columns.Add(DayOfWeek.Wednesday, _wednesdayColumnUID);
            _columns.Add(DayOfWeek.Thursday, _thursdayColumnUID);
            _columns.Add(DayOfWeek.Friday, _fridayColumnUID);
            _columns.Add(DayOfWeek.Saturday, _saturdayColumnUID);
            _columns.Add(DayOfWeek.Sunday, _sundayColumnUID);
        }

        /// <summary>
        /// Walks back one day at a time until it reaches a Monday, so a Thursday steps back three
        /// days and a Monday is returned as is.
        /// </summary>
        public static DateTime GetMonday(DateTime date)
        {
            // MinValue is rejected because stepping back from it would leave the DateTime range;
            // MaxValue is rejected along with it.
            if (date == DateTime.MinValue || date == DateTime.MaxValue)
                throw new InvalidDateException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_InvalidDateError", date.ToString("yyyy-MM-dd")));

            while (date.DayOfWeek != DayOfWeek.Monday)
                date = date.AddDays(-1);

            // The time of day is removed so the result matches the midnight dates used in the
            // holiday and exception lookups.
            return date.Date;
        }
        #endregion
        #region Static methods
        /// <summary>
        /// Initializes the Resource Calendar form with the bound calendar data table.
        /// </summary>
        public static bool InitializeForm(Form form)
        {
            // Returns false instead of throwing for a null or foreign form, unlike the
            // constructors, so callers can pass any form.
            if (form == null || form.TypeEx != _ownFormTypeEx)
                return false;

            try
            {                
                var calendar = form.DataSources.DataTables.Item("Calendar");
                // Clearing first means a repeated call yields exactly 48 rows, not a growing
                // table.
                calendar.Rows.Clear();
                // These 48 rows become matrix rows 1 to 48, the only rows that ColorBackground and
                // ColorRowRange address.
                calendar.Rows.Add(_rowsCount);
                // Captions are written into the table before binding, so the load at the end of
                // SetBindings shows them.
                SetTimeCaptions(calendar);
                SetBindings(form);
                return true;
            }
            catch (Exception ex)
            {
                throw new InitializationException(Translation.GetTranslatedMessage("DORBEFEN_ResourceCalendarView_InitializationError", ex.Message), ex);
            }
        }

        /// <summary>
        /// Sets captions of the time column.
        /// </summary>
        /// <param name="dataTable">Data table to bind the matrix column to.</param>
        private static void SetTimeCaptions(DataTable dataTable)
        {
            // hour is the hour shown on the current row and rises after each ":30" row.
            var hour = 0;
            for (int row = 0; row < _rowsCount; row++)
            {
                // Hours below 10 get a leading zero and even rows show ":00", so row 0 reads
                // "00:00", row 19 reads "09:30" and row 20 reads "10:00".
                dataTable.SetValue("Time", row, $"{ (hour < 10 ? "0" : "")}{ hour}:{ (row % 2 == 0 ? "00" : "30") }");
                if (row % 2 == 1)
                    hour++;
            }
        }

        /// <summary>
        /// Binds all columns to their respective data tables.
        /// </summary>
        /// <param name="form">The resource calendar form.</param>
        private static void SetBindings(Form form)
        {
            // Each column is bound to the table column of the same name; the weekday columns hold
            // no values and serve as coloured cells.
            Matrix matrix = form.Items.Item("Calendar").Specific;
            matrix.Columns.Item("Time").DataBind.Bind("Calendar", "Time");
            matrix.Columns.Item("Monday").DataBind.Bind("Calendar", "Monday");
            matrix.Columns.Item("Tuesday").DataBind.Bind("Calendar", "Tuesday");
            matrix.Columns.Item("Wednesday").DataBind.Bind("Calendar", "Wednesday");
            matrix.Columns.Item("Thursday").DataBind.Bind("Calendar", "Thursday");
            matrix.Columns.Item("Friday").DataBind.Bind("Calendar", "Friday");
            matrix.Columns.Item("Saturday").DataBind.Bind("Calendar", "Saturday");
            matrix.Columns.Item("Sunday").DataBind.Bind("Calendar", "Sunday");
            // Loading from the data table after binding fills the matrix with the 48 rows and
            // their time captions.
            matrix.LoadFromDataSourceEx(true);
        }
        #endregion
    }
}
