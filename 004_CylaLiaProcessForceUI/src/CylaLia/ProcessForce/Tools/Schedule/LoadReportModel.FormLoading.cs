/*
 * Turns the resource load data held on the model into the load grid of an SAP Business One form.
 * LoadDataToForm picks a report window from the earliest reserved setup start and the latest
 * reserved run end. When scheduled items are included, the class's database period bounds can
 * widen that window, which is then snapped to whole weeks or months. The window drives interval
 * generation, the availability query and the grid fill, and SetDescriptions then captions and
 * sizes the columns. When there is nothing to show, ClearGrid empties the form's RscLoad data
 * table instead.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.ProcessForce.API.Scheduling;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        public void LoadDataToForm(SAPbouiCOM.Form form)
        {
            // Data is built only when some resource has a setup reservation with both ends set
            // (start above DateTime.MinValue, end below DateTime.MaxValue), or when some resource
            // carries values read from the database; otherwise the grid is just cleared.
            if (resourcesFromSchedulingBoard.Any(x =>
            x.ReservedSetupTimes.Any(q => q.FromDate > DateTime.MinValue && q.ToDate < DateTime.MaxValue))
            || resourcesFromSchedulingBoard.Any(x => x.ValuesFromDb.Count > 0))
            {
                // Starts are seeded with MaxValue and ends with MinValue, so any real date found
                // replaces them in the min/max comparisons below.
                DateTime startDate = DateTime.MaxValue;
                DateTime startDateTmp = DateTime.MaxValue;
                DateTime endDate = DateTime.MinValue;
                DateTime endDateTmp = DateTime.MinValue;

                switch (inputSettings.Periods)
                {
                    case RscLoadPeriod.Days:
                        #region dni

                        // Earliest setup start across all resources, skipping MinValue
                        // placeholders; DefaultIfEmpty keeps MaxValue when every start is unset,
                        // so Min does not run on an empty sequence.
                        if (resourcesFromSchedulingBoard.Where(x => x.ReservedSetupTimes.Count > 0).ToList().Count > 0)
                            startDate = resourcesFromSchedulingBoard.SelectMany(x => x.ReservedSetupTimes
                                                                                .Select(q => q.FromDate).ToList())
                                                                                .Where(x => x > DateTime.MinValue).Select(z => z).DefaultIfEmpty(DateTime.MaxValue).Min();

                        // With IncludeScheduled set, the database period start replaces the
                        // setup-based start only when it is past the OLE Automation zero date and
                        // earlier than that start, so it can only move the window earlier.
                        if (inputSettings.IncludeScheduled && startOfPeriodForDbResources > DateTime.FromOADate(0d)
                            && startOfPeriodForDbResources < startDate)
                        {
                            startDate = startOfPeriodForDbResources;
                        }

                        // Latest run end across all resources, skipping MaxValue placeholders;
                        // when no resource has run reservations the end stays at MinValue.
                        if (resourcesFromSchedulingBoard.Where(x => x.ReservedRunTimes.Count > 0).ToList().Count > 0)
                            endDate = resourcesFromSchedulingBoard.SelectMany(x => x.ReservedRunTimes
                                                                                           .Select(q => q.ToDate).ToList())
                                                                                           .Where(x => x < DateTime.MaxValue).Select(z => z).Max();

                        // The database period end can only push the end later, and only while it
                        // lies before the FromOADate(109500) cutoff.
                        if (inputSettings.IncludeScheduled && endOfPeriodForDbResources < DateTime.FromOADate(109500d)
                            && endOfPeriodForDbResources > endDate)
                        {
                            endDate = endOfPeriodForDbResources;
                        }

                        break;

                    #endregion dni

                    // Weeks use the same start and end search as days, but the results are then
                    // widened to whole weeks and cut to midnight.
                    case RscLoadPeriod.Weeks:
                        #region tygodnie

                        if (resourcesFromSchedulingBoard.Where(x => x.ReservedSetupTimes.Count > 0).ToList().Count > 0)
                            startDateTmp = resourcesFromSchedulingBoard.SelectMany(x => x.ReservedSetupTimes
                                                                                 .Select(q => q.FromDate).ToList())
                                                                                 .Where(x => x > DateTime.MinValue).Select(z => z).DefaultIfEmpty(DateTime.MaxValue).Min();

                        if (inputSettings.IncludeScheduled && startOfPeriodForDbResources > DateTime.FromOADate(0d)
                            && startOfPeriodForDbResources < startDateTmp)
                        {
                            startDateTmp = startOfPeriodForDbResources;
                        }

                        // The start moves to the value returned by GetBeginningOfTheWeek, then its
                        // time of day is dropped.
                        startDateTmp = GetBeginningOfTheWeek(startDateTmp);
                        startDate = new DateTime(startDateTmp.Year, startDateTmp.Month, startDateTmp.Day, 0, 0, 0);

                        if (resourcesFromSchedulingBoard.Where(x => x.ReservedRunTimes.Count > 0).ToList().Count > 0)
                            endDateTmp = resourcesFromSchedulingBoard.SelectMany(x => x.ReservedRunTimes
                                                                                 .Select(q => q.ToDate).ToList())
                                                                                 .Where(x => x < DateTime.MaxValue).Select(z => z).Max();

                        if (inputSettings.IncludeScheduled && endOfPeriodForDbResources < DateTime.FromOADate(109500d)
                            && endOfPeriodForDbResources > endDateTmp)
                        {
                            endDateTmp = endOfPeriodForDbResources;
                        }

                        // The end is moved by GetEndOfTheWeek and then set to midnight of that
                        // day, so it keeps the date but loses any time of day.
                        endDateTmp = GetEndOfTheWeek(endDateTmp);
                        endDate = new DateTime(endDateTmp.Year, endDateTmp.Month, endDateTmp.Day, 0, 0, 0);
                        break;

                    #endregion tygodnie

                    // Months use the same search again, then snap the start to the first of its
                    // month and the end to the last second of its month.
                    case RscLoadPeriod.Months:
                        #region miesiące

                        if (resourcesFromSchedulingBoard.Where(x => x.ReservedSetupTimes.Count > 0).ToList().Count > 0)
                            startDateTmp = resourcesFromSchedulingBoard.SelectMany(x => x.ReservedSetupTimes
                                                                                 .Select(q => q.FromDate).ToList())
                                                                                 .Where(x => x > DateTime.MinValue).Select(z => z).DefaultIfEmpty(DateTime.MaxValue).Min();

                        if (inputSettings.IncludeScheduled && startOfPeriodForDbResources > DateTime.FromOADate(0d)
                            && startOfPeriodForDbResources < startDateTmp)
                        {
                            startDateTmp = startOfPeriodForDbResources;
                        }

                        // E.g. a start on the 17th at 14:30 becomes the 1st of the same month at
                        // 00:00.
                        startDate = new DateTime(startDateTmp.Year, startDateTmp.Month, 1, 0, 0, 0);

                        if (resourcesFromSchedulingBoard.Where(x => x.ReservedRunTimes.Count > 0).ToList().Count > 0)
                            endDateTmp = resourcesFromSchedulingBoard.SelectMany(x => x.ReservedRunTimes
                                                                                 .Select(q => q.ToDate).ToList())
                                                                                 .Where(x => x < DateTime.MaxValue).Select(z => z).Max();

                        if (inputSettings.IncludeScheduled && endOfPeriodForDbResources < DateTime.FromOADate(109500d)
                            && endOfPeriodForDbResources > endDateTmp)
                        {
                            endDateTmp = endOfPeriodForDbResources;
                        }

                        // E.g. an end on the 14th becomes the 1st of that month, one month is
                        // added to reach the 1st of the next month, and subtracting one second
                        // gives 23:59:59 on the last day of the end's month.
                        var value = new DateTime(endDateTmp.Year, endDateTmp.Month, 1, 0, 0, 0).AddMonths(1);
                        endDate = value.AddSeconds(-1d);
                        break;

                        #endregion miesiące
                }

                // The same start and end feed both interval generation and the availability query,
                // so the grid columns and the fetched values cover one window.
                var timeIntervals = GenerateAllTimeIntervals(inputSettings.Periods, startDate, endDate);

                // Resource codes are de-duplicated before the query, and the period enum is passed
                // as its integer value.
                var resourceValues = API.Queries.Query.SchedulingQueries.GetResourceCalendarReportAvailability(String.Empty, startDate, endDate
                                                                                                               , resourcesFromSchedulingBoard.Select(x => x.ResourceCode)
                                                                                                                                             .Distinct().ToList(), (int)(inputSettings.Periods));
                // The grid is filled before SetDescriptions runs, because captions and widths are
                // set on the columns that already exist.
                LoadResourcesLoadsIntoGrid(form, inputSettings.LoadAggregation, inputSettings.Periods, timeIntervals,
                    resourcesFromSchedulingBoard, resourceValues);
                SetDescriptions(form, inputSettings.Periods);
                // Once the grid is filled and captioned, the application's menu item "1300" is
                // activated.
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("1300").Activate();
            }
            else
            {
                ClearGrid(form);
            }
        }

        /// <summary>
        /// Empties the rows of the form's RscLoad data table; the COM objects for the table, the
        /// table collection and the data sources are released in finally, so they are freed even if
        /// clearing throws.
        /// </summary>
        public void ClearGrid(SAPbouiCOM.Form form)
        {
            var items = form.DataSources;
            var dts = items.DataTables;
            var table = dts.Item("RscLoad");
            try
            {
                table.Rows.Clear();
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(table, dts, items);
            }
        }

        private void SetDescriptions(SAPbouiCOM.Form form, RscLoadPeriod period)
        {
            // Sets caption, width and edit state on every column of loadGrid; columns named in the
            // headers dictionary get English captions, and every other column is treated as a
            // period column.
            SAPbouiCOM.Grid grupyGrid = ((SAPbouiCOM.Grid)(form.Items.Item("loadGrid").Specific));
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Key", "Key");
            headers.Add("RscCode", "Resource Code");
            headers.Add("RscName", "Resource Name");
            headers.Add("RscGrp", "Resource Group");
            headers.Add("RscGrpName", "Resource Group Name");
            headers.Add("RscType", "Resource Type");

            // Key, RscName and RscGrpName get width 100, RscCode, RscGrp and RscType get 120, and
            // all other columns get 80.
            for (int i = 0; i < grupyGrid.Columns.Count; i++)
            {
                var uniqueID = grupyGrid.Columns.Item(i).UniqueID;
                if (uniqueID == "Key" || uniqueID == "RscName" || uniqueID == "RscGrpName")
                {
                    grupyGrid.Columns.Item(i).Width = 100;
                }
                else
                {
                    if (uniqueID == "RscCode" || uniqueID == "RscGrp" || uniqueID == "RscType")
                    {
                        grupyGrid.Columns.Item(i).Width = 120;
                    }
                    else
                    {
                        grupyGrid.Columns.Item(i).Width = 80;
                    }
                }
                // Any column not in the dictionary must have a UniqueID in dd-MM-yyyy form, read
                // with the invariant culture; any other ID makes ParseExact throw.
                if (headers.Keys.Contains(grupyGrid.Columns.Item(i).UniqueID))
                {
                    grupyGrid.Columns.Item(i).TitleObject.Caption = headers[grupyGrid.Columns.Item(i).UniqueID];
                }
                else
                {
                    // The SAP date settings are read from the UI connection, and their format and
                    // separator shape every period caption below.
                    var formatter = DateTimeFormattingSapSettings.InitializeFromUIConnection();
                    // Day captions use the SAP date format, then each '-' is replaced by the first
                    // character of the SAP separator; e.g. format dd-MM-yyyy with separator '.'
                    // yields text shaped like dd.MM.yyyy.
                    if (period == RscLoadPeriod.Days)
                        grupyGrid.Columns.Item(i).TitleObject.Caption = DateTime.ParseExact(uniqueID, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture).ToString(formatter.dateFormat).Replace('-', formatter.dateSeparator.ToCharArray()[0]);
                    else if (period == RscLoadPeriod.Weeks)
                    {
                        var date = DateTime.ParseExact(uniqueID, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        // The week number comes from the current culture's calendar, where week 1
                        // is the one holding the first day of the year and weeks start on Monday;
                        // it is appended in parentheses after the formatted date.
                        var weeknumber = System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date,
                            System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Monday);
                        var weeknumberString = weeknumber > 0 ? string.Format(" ({0})", weeknumber) : string.Empty;
                        grupyGrid.Columns.Item(i).TitleObject.Caption = string.Format("{0}{1}", date.ToString(formatter.dateFormat).Replace('-', formatter.dateSeparator.ToCharArray()[0]), weeknumberString);
                    }
                    else if (period == RscLoadPeriod.Months)
                    {
                        var date = DateTime.ParseExact(uniqueID, "dd-MM-yyyy", System.Globalization.CultureInfo.InvariantCulture);
                        string formatString = string.Empty;
                        // Month captions drop the day part of the SAP format: a leading "dd-" is
                        // cut off, otherwise "-dd" is removed; e.g. dd-MM-yyyy with separator '.'
                        // becomes MM.yyyy, and yyyy-MM-dd becomes yyyy.MM.
                        if (formatter.dateFormat.StartsWith("dd-", StringComparison.InvariantCulture))
                        {
                            formatString = formatter.dateFormat.Substring(3).Replace('-', formatter.dateSeparator.ToCharArray()[0]); ;
                        }
                        else
                        {
                            formatString = formatter.dateFormat.Replace("-dd", "").Replace('-', formatter.dateSeparator.ToCharArray()[0]);
                        }
                        grupyGrid.Columns.Item(i).TitleObject.Caption = date.ToString(formatString, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    // Period columns are right-aligned, while every column, fixed or period, is
                    // made read-only on the next step.
                    grupyGrid.Columns.Item(i).RightJustified = true;
                }
                grupyGrid.Columns.Item(i).Editable = false;
            }
            // Yellow arrows are added to four descriptive columns, and the first two columns are
            // kept fixed when the grid scrolls sideways.
            UITools.AddYellowArrowToGrid(grupyGrid, "RscCode", "4");
            UITools.AddYellowArrowToGrid(grupyGrid, "RscName", "4");
            UITools.AddYellowArrowToGrid(grupyGrid, "RscGrp", "4");
            UITools.AddYellowArrowToGrid(grupyGrid, "RscGrpName", "4");
            grupyGrid.CommonSetting.FixedColumnsCount = 2;
        }
    }
}
