/*
 * Holds the filter settings for a resource load report and a lookup-friendly form of a resource
 * calendar. InputSettings starts with open ranges and, through LoadFromForm, replaces them with
 * values read from the user data sources of an SAP Business One UI form. LoadFromForm calls
 * FilterFormSettings first, so inverted date ranges stop the load before any property changes.
 * ResourceCalendarLinq copies the holidays, dated exceptions and weekly working hours of an
 * IResourceCalendar into lists and dictionaries keyed by date or weekday.
 */
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// Filter criteria for the load report, with each range held as a From/To pair and each
        /// status as a flag.
        /// </summary>
        public class InputSettings
        {
            /// <summary>
            /// Defaults make every range as wide as possible: document numbers run from 0 to
            /// int.MaxValue, item and resource codes from "0" to a long run of 'z' characters, and
            /// dates between two fixed OA dates. The same fallbacks are applied again in
            /// LoadFromForm whenever a form field is empty.
            /// </summary>
            public InputSettings()
            {
                Scheduled = true;
                Released = true;
                Started = true;
                IncludeScheduled = false;
                Periods = RscLoadPeriod.Weeks;
                LoadAggregation = RscLoadAggregation.ByResource;
                DocumentNoFrom = 0;
                DocumentNoTo = int.MaxValue;
                ItemFrom = "0";
                ItemTo = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                RequiredDateFrom = DateTime.FromOADate(0d);
                RequiredDateTo = DateTime.FromOADate(109500d);
                ResourceFrom = "0";
                ResourceTo = "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";
                PlannedStartFrom = DateTime.FromOADate(0d);
                PlannedStartTo = DateTime.FromOADate(109500d);
                PlannedEndFrom = DateTime.FromOADate(0d);
                PlannedEndTo = DateTime.FromOADate(109500d);
                this.ResourceGroup = string.Empty;
                this.ConsiderNrOfResource = false;
            }

            public bool ConsiderNrOfResource { get; set; }

            public int DocumentNoFrom { get; set; }
            public int DocumentNoTo { get; set; }
            public string ItemFrom { get; set; }

            public string ItemTo { get; set; }

            public DateTime RequiredDateFrom { get; set; }

            public DateTime RequiredDateTo { get; set; }
            public string ResourceFrom { get; set; }
            public string ResourceTo { get; set; }

            public DateTime PlannedStartFrom { get; set; }

            public DateTime PlannedStartTo { get; set; }
            public DateTime PlannedEndFrom { get; set; }
            public DateTime PlannedEndTo { get; set; }
            public bool Scheduled { get; set; }

            public bool Released { get; set; }

            public bool Started { get; set; }

            public string ResourceGroup { get; set; }

            public bool IncludeScheduled { get; set; }

            public RscLoadPeriod Periods { get; set; }
            public RscLoadAggregation LoadAggregation { get; set; }


            /// <summary>
            /// Returns false with no property changed when FilterFormSettings rejects the dates.
            /// Otherwise it overwrites every property from the form and returns true. Exceptions
            /// from the UI API are rethrown unchanged.
            /// </summary>
            internal bool LoadFromForm(SAPbouiCOM.Form currentForm)
            {
                try
                {
                    if (FilterFormSettings(currentForm) == false)
                    {
                        return false;
                    }

                    var uds = currentForm.DataSources.UserDataSources;
                    int documentNoFrom;

                    // int.TryParse sets the out value to 0 when the field is empty or not numeric,
                    // so 0 means no lower bound.
                    int.TryParse(uds.Item("morNo_f").Value, out documentNoFrom);
                    this.DocumentNoFrom = documentNoFrom != 0 ? documentNoFrom : 0;

                    // The initial value is lost because TryParse always writes its out argument.
                    // An empty field gives 0, and the next line maps that 0 to int.MaxValue.
                    int documentNoTo = Int32.MaxValue;

                    int.TryParse(uds.Item("morNo_t").Value, out documentNoTo);
                    this.DocumentNoTo = documentNoTo != 0 ? documentNoTo : Int32.MaxValue;

                    // Empty code fields fall back to the same "0" and 'z'-string bounds as the
                    // constructor, so a blank field matches all codes between them.
                    this.ItemFrom = uds.Item("item_f").Value != "" ? uds.Item("item_f").Value : "0";
                    this.ItemTo = uds.Item("item_t").Value != "" ? uds.Item("item_t").Value : "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";

                    var reqDateFrom = DateTime.MinValue;
                    // Date fields are read through ValueEx as yyyyMMdd strings. A blank or
                    // unparsable value makes TryParseExact set the out value to DateTime.MinValue.
                    DateTime.TryParseExact(uds.Item("reqDate_f").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out reqDateFrom);
                    // The MaxValue start value does not survive a failed parse, because
                    // TryParseExact resets it to MinValue. That is why the To fallbacks below test
                    // for MinValue, not MaxValue.
                    var reqDateTo = DateTime.MaxValue;
                    DateTime.TryParseExact(uds.Item("reqDate_t").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out reqDateTo);

                    this.RequiredDateFrom = reqDateFrom != DateTime.MinValue ? reqDateFrom : DateTime.FromOADate(0d);
                    // Example: a blank Required Date To yields MinValue, which is replaced by the
                    // OA date 109500 used as the open upper bound.
                    this.RequiredDateTo = reqDateTo != DateTime.MinValue ? reqDateTo : DateTime.FromOADate(109500d);
                    this.ResourceFrom = uds.Item("rscNo_f").Value != "" ? uds.Item("rscNo_f").Value : "0";
                    this.ResourceTo = uds.Item("rscNo_t").Value != "" ? uds.Item("rscNo_t").Value : "zzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzzz";

                    var plannedStartFrom = DateTime.MinValue;
                    DateTime.TryParseExact(uds.Item("plStr_f").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedStartFrom);
                    var plannedStartTo = DateTime.MaxValue;
                    DateTime.TryParseExact(uds.Item("plStr_t").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedStartTo);

                    this.PlannedStartFrom = plannedStartFrom != DateTime.MinValue ? plannedStartFrom : DateTime.FromOADate(0d);
                    this.PlannedStartTo = plannedStartTo != DateTime.MinValue ? plannedStartTo : DateTime.FromOADate(109500d);

                    var plannedEndFrom = DateTime.MinValue;
                    DateTime.TryParseExact(uds.Item("plEnd_f").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedEndFrom);
                    var plannedEndTo = DateTime.MaxValue;
                    DateTime.TryParseExact(uds.Item("plEnd_t").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedEndTo);
                    this.PlannedEndFrom = plannedEndFrom != DateTime.MinValue ? plannedEndFrom : DateTime.FromOADate(0d);
                    this.PlannedEndTo = plannedEndTo != DateTime.MinValue ? plannedEndTo : DateTime.FromOADate(109500d);

                    // A checkbox counts as ticked only when its bound value is exactly "Y". Any
                    // other value, including empty, reads as false.
                    this.Scheduled = (uds.Item("scheduled").Value == "Y" ? true : false);
                    this.Released = (uds.Item("released").Value == "Y" ? true : false);
                    this.Started = (uds.Item("started").Value == "Y" ? true : false);
                    // Taken as is, with no fallback, so an empty field leaves ResourceGroup as an
                    // empty string.
                    this.ResourceGroup = uds.Item("itemGrp").Value;
                    this.IncludeScheduled = (uds.Item("inclSch").Value == "Y" ? true : false);
                    this.ConsiderNrOfResource = (uds.Item("MulRsc").Value == "Y" ? true : false);
                    RscLoadPeriod reqPeriod = RscLoadPeriod.Weeks;
                    // The period text must match an RscLoadPeriod member name. If it does not,
                    // Enum.TryParse sets reqPeriod to the enum's default value, replacing Weeks.
                    Enum.TryParse(uds.Item("period").Value, out reqPeriod);
                    this.Periods = reqPeriod;

                    // The option button decides the aggregation by its underlying value: 1 when
                    // byGrpOpt is selected, 0 otherwise.
                    this.LoadAggregation = (RscLoadAggregation)(((OptionBtn)currentForm.Items.Item("byGrpOpt").Specific).Selected ? 1 : 0);


                    return true;
                }
                catch (Exception)
                {
                    throw;
                }
            }

            /// <summary>
            /// Checks that no From date lies after its To date for the required, planned start and
            /// planned end ranges. On failure it shows a status bar message and returns false.
            /// </summary>
            internal bool FilterFormSettings(SAPbouiCOM.Form currentForm)
            {
                try
                {
                    var msg = string.Empty;
                    var uds = currentForm.DataSources.UserDataSources;
                    var reqDateFrom = DateTime.MinValue;
                    DateTime.TryParseExact(uds.Item("reqDate_f").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out reqDateFrom);
                    var reqDateTo = DateTime.MaxValue;
                    DateTime.TryParseExact(uds.Item("reqDate_t").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out reqDateTo);
                    // A blank To field parses to MinValue, and that case skips the check, so an
                    // empty upper bound never counts as inverted. A blank From is MinValue and can
                    // never be greater.
                    if (reqDateTo != DateTime.MinValue && reqDateFrom > reqDateTo)
                    {
                        msg = "Required Date From is greater than Required Date To.";
                    }

                    var plannedStartFrom = DateTime.MinValue;
                    DateTime.TryParseExact(uds.Item("plStr_f").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedStartFrom);
                    var plannedStartTo = DateTime.MaxValue;
                    DateTime.TryParseExact(uds.Item("plStr_t").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedStartTo);
                    if (plannedStartTo != DateTime.MinValue && plannedStartFrom > plannedStartTo)
                    {
                        // msg is overwritten rather than appended. When several ranges are
                        // inverted, only the last one checked appears in the message.
                        msg = "Planned Start Date From is greater than Planned Start Date To.";
                    }

                    var plannedEndFrom = DateTime.MinValue;
                    DateTime.TryParseExact(uds.Item("plEnd_f").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedEndFrom);
                    var plannedEndTo = DateTime.MaxValue;
                    DateTime.TryParseExact(uds.Item("plEnd_t").ValueEx, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out plannedEndTo);
                    if (plannedEndTo != DateTime.MinValue && plannedEndFrom > plannedEndTo)
                    {
                        msg = "Planned End Date From is greater than Planned End Date To.";
                    }



                    // The message stays on the SAP status bar for a medium time and is not flagged
                    // as an error. The caller gets false and leaves its settings as they were.
                    if (!string.IsNullOrEmpty(msg))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.SetStatusBarMessage(string.Format(@"Wrong settings. {0} Please correct and try to filter once again.", msg), BoMessageTime.bmt_Medium, false);
                        return false;
                    }
                    else
                    {
                        return true;
                    }

                }
                catch (Exception)
                {
                    throw;
                }
            }
        };

        public partial class ResourceCalendarLinq
        {
            /// <summary>
            /// Calendar data restructured so a date or weekday can be looked up directly instead of
            /// walking the calendar lines.
            /// </summary>
            public List<DateTime> Holidays { get; set; }
            /// <summary>
            /// Keyed by exception date. Each value lists (from, to) time-of-day pairs, one per
            /// exception line on that date.
            /// </summary>
            public Dictionary<DateTime, List<Tuple<TimeSpan, TimeSpan>>> Exceptions { get; set; }
            /// <summary>
            /// Keyed by weekday. Each value lists the (from, to) time-of-day intervals for that
            /// day.
            /// </summary>
            public Dictionary<DayOfWeek, List<Tuple<TimeSpan, TimeSpan>>> WorkingHours { get; set; }
            /// <summary>
            /// Every interval keeps only the time of day from the calendar's DateTime fields. An
            /// end time of exactly midnight becomes 24:00, so a shift running to the end of the day
            /// stays later than its start. Example: 22:00 to 00:00 is stored as 22:00 to 24:00.
            /// </summary>
            public ResourceCalendarLinq(IResourceCalendar calendar)
            {
                TimeSpan midnight = new TimeSpan(0, 0, 0);
                this.Holidays = calendar.Holidays.Select(x => x.U_Date).ToList();
                // GroupBy collects all exception lines sharing a U_Date under one key, so a date
                // with two exception lines gets a two-element list.
                this.Exceptions = calendar.WorkingHoursExceptions.GroupBy(x => x.U_Date).ToDictionary(q => q.Key,
                    q => q.Select(s => new Tuple<TimeSpan, TimeSpan>(s.U_FromTime.TimeOfDay, s.U_ToTime.TimeOfDay == midnight ? new TimeSpan(24, 0, 0) : s.U_ToTime.TimeOfDay)).ToList());
                this.WorkingHours = new Dictionary<DayOfWeek, List<Tuple<TimeSpan, TimeSpan>>>();
                // If no working-hours line has both a from and a to time set, the calendar is
                // treated as unrestricted and every weekday gets one interval from 0:00 to 24:00.
                if (calendar.WorkingHours.Where(x => x.U_FromTime != DateTime.MinValue && x.U_ToTime != DateTime.MinValue).ToList().Count == 0)
                {
                    // Enum.GetValues covers all seven DayOfWeek members, so in this branch no
                    // weekday is missing from the dictionary.
                    var daysOfWeek = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToList();
                    foreach (var d in daysOfWeek)
                    {
                        var workingHours = new List<Tuple<TimeSpan, TimeSpan>>() {
                            new Tuple<TimeSpan,TimeSpan>(new TimeSpan(0,0,0),new TimeSpan(24,0,0))
                        };
                        this.WorkingHours.Add(d, workingHours);
                    }
                }
                else
                {
                    // The collection is cursor-based: SetCurrentLine(i) selects a line, and the
                    // U_Day and time properties then read that line. Each property read below must
                    // therefore come after the SetCurrentLine call.
                    for (int i = 0; i < calendar.WorkingHours.Count; i++)
                    {
                        calendar.WorkingHours.SetCurrentLine(i);
                        // Lines without a day are skipped. Lines that have a day are added
                        // whatever their times, and weekdays with no line stay absent from the
                        // dictionary in this branch.
                        if (!string.IsNullOrEmpty(calendar.WorkingHours.U_Day))
                        {
                            var day = CastDayStringToDayOfWeekEnum(calendar.WorkingHours.U_Day);
                            // Several lines on the same weekday are appended in line order. This
                            // allows split shifts such as 08:00 to 12:00 and 13:00 to 17:00.
                            if (this.WorkingHours.ContainsKey(day))
                            {
                                this.WorkingHours[day].Add(new Tuple<TimeSpan, TimeSpan>(calendar.WorkingHours.U_FromTime.TimeOfDay, calendar.WorkingHours.U_ToTime.TimeOfDay == midnight ? new TimeSpan(24, 0, 0) : calendar.WorkingHours.U_ToTime.TimeOfDay));
                            }
                            else
                            {
                                this.WorkingHours.Add(day, new List<Tuple<TimeSpan, TimeSpan>>()
                                    {
                                        new Tuple<TimeSpan,TimeSpan>(calendar.WorkingHours.U_FromTime.TimeOfDay,calendar.WorkingHours.U_ToTime.TimeOfDay==midnight?new TimeSpan(24,0,0):calendar.WorkingHours.U_ToTime.TimeOfDay)
                                    });
                            }
                        }
                    }
                }
            }
        }
    }
}
