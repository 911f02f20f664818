using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.Scheduling;
using CylaLia.ProcessForce.API.Scheduling;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>
        /// The scheduling board's load report: the resources' infinite flags, groups and calendar
        /// time, and the time the orders in the database take them (written from its callers, LoadReportModel).
        /// </summary>
        public static partial class SchedulingQueries
        {
            /// <summary>The codes of the resources marked infinite (U_Infinite Y).</summary>
            public static List<string> GetAllInfiniteResources(string token, List<string> resourceCodes)
            {
                return ReadCodes(token, "SELECT T0.\"U_RscCode\" FROM \"@DORBEFEN_ORSC\" T0 WHERE T0.\"U_Infinite\" = @p0 AND T0.\"U_RscCode\" IN ({0})", new object[] { "Y" }, resourceCodes);
            }

            /// <summary>The codes of the resources of the groups.</summary>
            public static List<string> GetAllResourcesInCertainGroup(string token, List<string> groups)
            {
                return ReadCodes(token, "SELECT T0.\"U_RscCode\" FROM \"@DORBEFEN_ORSC\" T0 WHERE T0.\"U_RscGrpCode\" IN ({0})", new object[0], groups);
            }

            /// <summary>Each resource's group: its code and name.</summary>
            public static Dictionary<string, Tuple<string, string>> GetResourceGroups(string token, List<string> resourceCodes)
            {
                var groups = new Dictionary<string, Tuple<string, string>>();
                var rs = Select(token, "SELECT T0.\"U_RscCode\", T0.\"U_RscGrpCode\", T1.\"U_RscGrpName\" FROM \"@DORBEFEN_ORSC\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_ORGR\" T1 ON T1.\"U_RscGrpCode\" = T0.\"U_RscGrpCode\" WHERE T0.\"U_RscCode\" IN ({0})", new object[0], resourceCodes);
                for (; rs != null && !rs.EoF; rs.MoveNext())
                    groups[Text(rs, "U_RscCode")] = new Tuple<string, string>(Text(rs, "U_RscGrpCode"), Text(rs, "U_RscGrpName"));
                return groups;
            }

            /// <summary>
            /// Each resource's working time from its calendar in each period (0 days, 1 weeks from
            /// Monday, 2 months) from the start's to the end's, keyed by the period's first day; for
            /// all its resources times its number of resources (U_ResourceCount). A period that is
            /// all holidays has none.
            /// </summary>
            public static Dictionary<string, Dictionary<DateTime, Avalibility>> GetResourceCalendarReportAvailability(string token, DateTime start, DateTime end, List<string> resourceCodes, int period)
            {
                var result = new Dictionary<string, Dictionary<DateTime, Avalibility>>();
                foreach (string code in resourceCodes.Where(c => !string.IsNullOrEmpty(c)).Distinct())
                {
                    var calendar = new ResourceWorkingTime(token, code);
                    double count = Convert.ToDouble(QueryManager.ExecuteSimpleQuery<object>(token, "@DORBEFEN_ORSC", "U_ResourceCount", "U_RscCode", code) ?? 0);
                    var periods = new Dictionary<DateTime, Avalibility>();
                    for (DateTime key = PeriodStart(start, period); key <= end; key = PeriodEnd(key, period))
                    {
                        DateTime next = PeriodEnd(key, period);
                        bool allHolidays = true;
                        for (DateTime day = key; day < next && allHolidays; day = day.AddDays(1))
                            allHolidays = calendar.IsHoliday(day);
                        if (allHolidays)
                            continue;
                        double minutes = calendar.WorkingTime(key, next).TotalMinutes;
                        periods[key] = new Avalibility(minutes, minutes * (count > 0 ? count : 1));
                    }
                    result[code] = periods;
                }
                return result;
            }

            /// <summary>
            /// The earliest setup start and latest run end of the resource lines that the load report
            /// takes from the database (see GetResourcesLoadFromDatabase); false when there is none.
            /// </summary>
            public static bool GetFirstAndLastDateForResourcesLoadFromDatabase(string token, List<int> docEntriesToOmit, int documentNoFrom, int documentNoTo, string itemFrom, string itemTo,
                DateTime plannedEndFrom, DateTime plannedEndTo, DateTime plannedStartFrom, DateTime plannedStartTo, DateTime requiredDateFrom, DateTime requiredDateTo,
                string resourceFrom, string resourceTo, string resourceGroup, bool released, bool scheduled, bool started, out DateTime start, out DateTime end)
            {
                start = DateTime.MaxValue;
                end = DateTime.MinValue;
                foreach (var line in LoadLines(token, docEntriesToOmit, documentNoFrom, documentNoTo, itemFrom, itemTo, plannedEndFrom, plannedEndTo, plannedStartFrom, plannedStartTo,
                    requiredDateFrom, requiredDateTo, resourceFrom, resourceTo, resourceGroup, released, scheduled, started))
                {
                    foreach (var interval in Intervals(line))
                    {
                        if (interval.Item1 < start) start = interval.Item1;
                        if (interval.Item2 > end) end = interval.Item2;
                    }
                }
                return start <= end;
            }

            /// <summary>
            /// The time the resource lines of the orders in the database take their resources, per
            /// period (keyed as in GetResourceCalendarReportAvailability) within the periods of the
            /// start and end when they are given (start before end): each line's setup and run, as stored, counted
            /// in its resource's working time; for all resources times the line's number of
            /// resources. The orders are those the report's settings select, other than the board's
            /// own; by status, the ticked of scheduled (SC), released (RL) and started (ST), or the
            /// three when none is. Each resource comes with its name, group, group name and type.
            /// </summary>
            public static Dictionary<string, Tuple<string, string, string, ResourceType, Dictionary<DateTime, Avalibility>>> GetResourcesLoadFromDatabase(string token, DateTime start, DateTime end, int period,
                List<int> docEntriesToOmit, int documentNoFrom, int documentNoTo, string itemFrom, string itemTo, DateTime plannedEndFrom, DateTime plannedEndTo, DateTime plannedStartFrom, DateTime plannedStartTo,
                DateTime requiredDateFrom, DateTime requiredDateTo, string resourceFrom, string resourceTo, string resourceGroup, bool released, bool scheduled, bool started)
            {
                var result = new Dictionary<string, Tuple<string, string, string, ResourceType, Dictionary<DateTime, Avalibility>>>();
                var lines = LoadLines(token, docEntriesToOmit, documentNoFrom, documentNoTo, itemFrom, itemTo, plannedEndFrom, plannedEndTo, plannedStartFrom, plannedStartTo,
                    requiredDateFrom, requiredDateTo, resourceFrom, resourceTo, resourceGroup, released, scheduled, started);
                if (lines.Count == 0)
                    return result;
                var groups = GetResourceGroups(token, lines.Select(l => l.U_RscCode).Distinct().ToList());
                foreach (var byResource in lines.GroupBy(l => l.U_RscCode))
                {
                    var calendar = new ResourceWorkingTime(token, byResource.Key);
                    var periods = new Dictionary<DateTime, Avalibility>();
                    foreach (var line in byResource)
                    {
                        int count = line.U_NrOfResources > 0 ? line.U_NrOfResources : 1;
                        foreach (var interval in Intervals(line))
                        {
                            DateTime from = start <= end && interval.Item1 < PeriodStart(start, period) ? PeriodStart(start, period) : interval.Item1;
                            DateTime to = start <= end && interval.Item2 > PeriodEnd(PeriodStart(end, period), period) ? PeriodEnd(PeriodStart(end, period), period) : interval.Item2;
                            for (DateTime key = PeriodStart(from, period); key < to; key = PeriodEnd(key, period))
                            {
                                DateTime next = PeriodEnd(key, period);
                                double minutes = calendar.WorkingTime(from > key ? from : key, to < next ? to : next).TotalMinutes;
                                Avalibility taken;
                                if (!periods.TryGetValue(key, out taken))
                                    periods[key] = taken = new Avalibility(0, 0);
                                taken.Minutes += minutes;
                                taken.MinutesOfAllResources += minutes * count;
                            }
                        }
                    }
                    Tuple<string, string> group;
                    groups.TryGetValue(byResource.Key, out group);
                    var first = byResource.First();
                    result[byResource.Key] = new Tuple<string, string, string, ResourceType, Dictionary<DateTime, Avalibility>>(first.ResourceName,
                        group == null ? string.Empty : group.Item1, group == null ? string.Empty : group.Item2, first.U_RscType, periods);
                }
                return result;
            }

            // the resource lines of the orders the settings select, with a resource in the range and group
            private static List<IManufacturingOrderRoutingOperationResources> LoadLines(string token, List<int> docEntriesToOmit, int documentNoFrom, int documentNoTo, string itemFrom, string itemTo,
                DateTime plannedEndFrom, DateTime plannedEndTo, DateTime plannedStartFrom, DateTime plannedStartTo, DateTime requiredDateFrom, DateTime requiredDateTo,
                string resourceFrom, string resourceTo, string resourceGroup, bool released, bool scheduled, bool started)
            {
                var statuses = new List<string>();
                if (scheduled) statuses.Add("SC");
                if (released) statuses.Add("RL");
                if (started) statuses.Add("ST");
                if (statuses.Count == 0) statuses.AddRange(new[] { "SC", "RL", "ST" });
                var rs = Select(token, "SELECT T0.\"DocEntry\" FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"U_Status\" IN ({0}) AND T0.\"DocNum\" BETWEEN @p0 AND @p1 ORDER BY T0.\"DocEntry\"",
                    new object[] { documentNoFrom, documentNoTo }, statuses);
                var entries = new List<int>();
                for (; rs != null && !rs.EoF; rs.MoveNext())
                    entries.Add(Convert.ToInt32(rs.Fields.Item("DocEntry").Value));
                List<string> inGroup = string.IsNullOrEmpty(resourceGroup) ? null : GetAllResourcesInCertainGroup(token, new List<string> { resourceGroup });
                var lines = new List<IManufacturingOrderRoutingOperationResources>();
                foreach (int docEntry in entries.Where(d => docEntriesToOmit == null || !docEntriesToOmit.Contains(d)))
                {
                    var order = (IManufacturingOrder)UdoFactoryClass.CreateDocument(token, ObjectTypes.ManufacturingOrder);
                    if (((IUDOBean)order).GetByKey(docEntry.ToString()) != 0)
                        continue;
                    if (string.Compare(order.U_ItemCode, itemFrom) < 0 || string.Compare(order.U_ItemCode, itemTo) > 0
                        || order.U_RequiredDate.Date < requiredDateFrom.Date || order.U_RequiredDate.Date > requiredDateTo.Date
                        || order.U_PlannedStartDate.Date < plannedStartFrom.Date || order.U_PlannedStartDate.Date > plannedStartTo.Date
                        || order.U_PlannedEndDate.Date < plannedEndFrom.Date || order.U_PlannedEndDate.Date > plannedEndTo.Date)
                        continue;
                    lines.AddRange(order.RoutingOperationResources.Where(l => l.IsRowFilled() && !string.IsNullOrEmpty(l.U_RscCode)
                        && string.Compare(l.U_RscCode, resourceFrom) >= 0 && string.Compare(l.U_RscCode, resourceTo) <= 0
                        && (inGroup == null || inGroup.Contains(l.U_RscCode))));
                }
                return lines;
            }

            // a line's stored setup and run, each when it has both ends
            private static IEnumerable<Tuple<DateTime, DateTime>> Intervals(IManufacturingOrderRoutingOperationResources line)
            {
                var setup = Interval(line.U_SetupStartDate, line.U_SetupStartTime, line.U_SetupEndDate, line.U_SetupEndTime);
                var run = Interval(line.U_RunStartDate, line.U_RunStartTime, line.U_RunEndDate, line.U_RunEndTime);
                return new[] { setup, run }.Where(i => i != null);
            }

            private static Tuple<DateTime, DateTime> Interval(DateTime startDate, DateTime startTime, DateTime endDate, DateTime endTime)
            {
                if (startDate.Year <= 1900 || endDate.Year <= 1900)
                    return null;
                var from = startDate.Date + new TimeSpan(startTime.Hour, startTime.Minute, 0);
                var to = endDate.Date + new TimeSpan(endTime.Hour, endTime.Minute, 0);
                return to > from ? new Tuple<DateTime, DateTime>(from, to) : null;
            }

            // the first day of the period (0 days, 1 weeks from Monday, 2 months) the moment falls in
            private static DateTime PeriodStart(DateTime moment, int period)
            {
                DateTime day = moment.Date;
                if (period == 1)
                    return day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
                if (period == 2)
                    return new DateTime(day.Year, day.Month, 1);
                return day;
            }

            private static DateTime PeriodEnd(DateTime periodStart, int period)
            {
                return period == 1 ? periodStart.AddDays(7) : period == 2 ? periodStart.AddMonths(1) : periodStart.AddDays(1);
            }

            private static List<string> ReadCodes(string token, string query, object[] values, List<string> list)
            {
                var codes = new List<string>();
                var rs = Select(token, query, values, list);
                for (; rs != null && !rs.EoF; rs.MoveNext())
                    codes.Add(Text(rs, "U_RscCode"));
                return codes;
            }

            // runs the query with the list's values as parameters in place of {0}, after the given ones; null for an empty list
            private static CTRecordset Select(string token, string query, object[] values, List<string> list)
            {
                var items = (list ?? new List<string>()).Where(c => c != null).Distinct().ToList();
                if (items.Count == 0)
                    return null;
                var rs = new CTRecordset(token);
                rs.DoQuery(string.Format(query, string.Join(", ", items.Select((c, i) => "@p" + (values.Length + i)))), values.Concat(items).ToArray());
                return rs;
            }

            private static string Text(CTRecordset rs, string field)
            {
                object value = rs.Fields.Item(field).Value;
                return value == null ? string.Empty : value.ToString();
            }
        }
    }
}
