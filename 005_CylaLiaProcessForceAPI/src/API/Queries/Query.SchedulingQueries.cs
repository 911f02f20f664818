using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using System.Linq;
using System;
using CylaLia.Core.UI.Tools;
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
        /// <summary>Queries on the scheduling of manufacturing orders.</summary>
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which the manufacturing order is the parent or
            /// the child.
            /// </summary>
            public static CTRecordset GetAllRelations(string token, int docEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", CAST(T0.\"U_Quantity\" AS FLOAT) AS \"U_Quantity\", T0.\"U_ParentDocEntry\", T0.\"U_ParentLineNum\", " +
                    "T0.\"U_ChildDocEntry\", T0.\"U_ChildLineNum\", T0.\"U_ChildType\" FROM \"@DORBEFEN_OMAR\" T0 " +
                    "WHERE T0.\"U_ParentDocEntry\" = @p0 OR T0.\"U_ChildDocEntry\" = @p0 ORDER BY T0.\"Code\"",
                    docEntry);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which one of the manufacturing orders is the
            /// parent or the child, as <see cref="GetAllRelationsBulk"/> reads them (U_ChildDocEntry, U_ParentDocEntry among others).
            /// </summary>
            public static CTRecordset GetAllExtendedRelationsBetweenListOfMors(string token, List<string> docEntries)
            {
                return GetAllRelationsBulk(token, docEntries == null ? null : docEntries.Select(d => System.Convert.ToInt32(d)).ToList());
            }

            /// <summary>
            /// The open maintenance orders (not closed or cancelled) of the maintainable items that
            /// stand for the resource: DocEntry, DocNum and the scheduled start and end
            /// (U_SchStartDate, U_SchStartTime, U_SchEndDate, U_SchEndTime).
            /// </summary>
            public static CTRecordset GetLoadAvalibliForResourceFromMO(string token, string rscCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_SchStartDate\", T0.\"U_SchStartTime\", T0.\"U_SchEndDate\", T0.\"U_SchEndTime\" " +
                    "FROM \"@DORBEFEN_OMTR\" T0 INNER JOIN \"@DORBEFEN_OMIT\" T1 ON T1.\"Code\" = T0.\"U_MICode\" " +
                    "WHERE T1.\"U_ResourceCode\" = @p0 AND COALESCE(T0.\"U_MOStatus\", '') NOT IN (@p1, @p2) " +
                    "AND T0.\"U_SchStartDate\" IS NOT NULL AND T0.\"U_SchEndDate\" IS NOT NULL ORDER BY T0.\"DocEntry\"",
                    rscCode, "CL", "CN");
                return rs;
            }

            /// <summary>The resources (DORBEFEN_ORSC): their key (Code) and resource code (U_RscCode).</summary>
            public static CTRecordset GEtAllWorkResources(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"Code\", T0.\"U_RscCode\" FROM \"@DORBEFEN_ORSC\" T0 ORDER BY T0.\"U_RscCode\"");
                return rs;
            }

            /// <summary>The codes of the resources the manufacturing orders' routing operations use (DORBEFEN_MOR16).</summary>
            public static CTRecordset GetResourcesForSchedulingBackground(string token = "", IEnumerable<int> docentrys = null)
            {
                var rs = new CTRecordset(token);
                List<int> entries = docentrys == null ? new List<int>() : docentrys.Distinct().ToList();
                if (entries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", entries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT DISTINCT T0.\"U_RscCode\" FROM \"@DORBEFEN_MOR16\" T0 WHERE T0.\"DocEntry\" IN (" + parameters + ") AND COALESCE(T0.\"U_RscCode\", '') <> ''",
                    entries.Cast<object>().ToArray());
                return rs;
            }

            /// <summary>
            /// The sales orders the manufacturing orders are made for (their DORBEFEN_MOR6 lines):
            /// DocEntry, DocNum, CardCode, CardName, Ref1.
            /// </summary>
            public static CTRecordset GetSalesOrderReferences(string token, IEnumerable<int> docentrys)
            {
                var rs = new CTRecordset(token);
                List<int> entries = docentrys.Distinct().ToList();
                if (entries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", entries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"CardCode\", T0.\"CardName\", T0.\"Ref1\" FROM \"ORDR\" T0 " +
                    "WHERE T0.\"DocEntry\" IN (SELECT T1.\"U_DocEntry\" FROM \"@DORBEFEN_MOR6\" T1 WHERE T1.\"DocEntry\" IN (" + parameters + "))",
                    entries.Cast<object>().ToArray());
                return rs;
            }

            /// <summary>
            /// The tasks at the shop floor (the time recording entries, DORBEFEN_OTRT): U_BaseEntry,
            /// U_RscCode, U_RscLine, U_EmplID, Started (Y while the entry has a log line with no end,
            /// DORBEFEN_TRT1, else N), and that log line's U_StartDate and U_StartTime.
            /// </summary>
            public static CTRecordset GetPDCTasks(string token)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_BaseEntry\", T0.\"U_RscCode\", T0.\"U_RscLine\", T0.\"U_EmplID\", " +
                    "CASE WHEN T1.\"Code\" IS NULL THEN @p0 ELSE @p1 END AS \"Started\", T1.\"U_StartDate\", T1.\"U_StartTime\" " +
                    "FROM \"@DORBEFEN_OTRT\" T0 LEFT JOIN \"@DORBEFEN_TRT1\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"U_EndDate\" IS NULL",
                    "N", "Y");
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which any of the manufacturing orders is the
            /// parent or the child, in the columns GetAllRelations gives.
            /// </summary>
            public static CTRecordset GetAllRelationsBulk(string token, List<int> docEntries)
            {
                var rs = new CTRecordset(token);
                if (docEntries == null || docEntries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", docEntries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT T0.\"U_ItemCode\", T0.\"U_Revision\", CAST(T0.\"U_Quantity\" AS FLOAT) AS \"U_Quantity\", T0.\"U_ParentDocEntry\", T0.\"U_ParentLineNum\", " +
                    "T0.\"U_ChildDocEntry\", T0.\"U_ChildLineNum\", T0.\"U_ChildType\" FROM \"@DORBEFEN_OMAR\" T0 " +
                    "WHERE T0.\"U_ParentDocEntry\" IN (" + parameters + ") OR T0.\"U_ChildDocEntry\" IN (" + parameters + ") ORDER BY T0.\"Code\"",
                    docEntries.Cast<object>().ToArray());
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The relations (DORBEFEN_OMAR rows) in which the manufacturing order is the parent or
            /// the child, with both orders' header, the quantity of the item on the linked lines
            /// (the child's header for child type HR, else its co-product line; the parent's
            /// component line) and the item's stock, in the columns the relations screen shows.
            /// </summary>
            public static CTRecordset GetAllExtendedRelationsForSpecificMor(string token, string docEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"Code\", T0.\"U_ChildDocEntry\" AS \"ChildEntry\", C.\"DocNum\" AS \"ChildNumber\", C.\"U_ItemCode\" AS \"ChildItemCode\", " +
                    "C.\"U_Revision\" AS \"ChildRevision\", CAST(C.\"U_Quantity\" AS FLOAT) AS \"ChildQuantity\", T0.\"U_ItemCode\" AS \"ItemCode\", T0.\"U_Revision\" AS \"Revision\", " +
                    "CAST(CASE WHEN T0.\"U_ChildType\" = 'HR' THEN C.\"U_Quantity\" ELSE CL.\"U_PlannedQty\" END AS FLOAT) AS \"ChildCompQuantity\", " +
                    "T0.\"U_ChildLineNum\" AS \"ChildLineNum\", T0.\"U_ChildType\" AS \"ChildType\", CAST(I.\"OnHand\" AS FLOAT) AS \"OnStock\", " +
                    "CAST(I.\"IsCommited\" AS FLOAT) AS \"Commited\", CAST(I.\"OnOrder\" AS FLOAT) AS \"Ordered\", CAST(T0.\"U_Quantity\" AS FLOAT) AS \"AssignmentQuantity\", " +
                    "T0.\"U_ParentDocEntry\" AS \"ParentEntry\", P.\"DocNum\" AS \"ParentNumber\", P.\"U_ItemCode\" AS \"ParentItemCode\", P.\"U_Revision\" AS \"ParentRevision\", " +
                    "CAST(P.\"U_Quantity\" AS FLOAT) AS \"ParentQuantity\", CAST(PL.\"U_PlannedQty\" AS FLOAT) AS \"ParentCompQuantity\", T0.\"U_ParentLineNum\" AS \"ParentLineNum\" " +
                    "FROM \"@DORBEFEN_OMAR\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_OMOR\" C ON C.\"DocEntry\" = T0.\"U_ChildDocEntry\" " +
                    "LEFT JOIN \"@DORBEFEN_MOR1\" CL ON CL.\"DocEntry\" = T0.\"U_ChildDocEntry\" AND CL.\"LineId\" = T0.\"U_ChildLineNum\" " +
                    "LEFT JOIN \"@DORBEFEN_OMOR\" P ON P.\"DocEntry\" = T0.\"U_ParentDocEntry\" " +
                    "LEFT JOIN \"@DORBEFEN_MOR3\" PL ON PL.\"DocEntry\" = T0.\"U_ParentDocEntry\" AND PL.\"LineId\" = T0.\"U_ParentLineNum\" " +
                    "LEFT JOIN \"OITM\" I ON I.\"ItemCode\" = T0.\"U_ItemCode\" " +
                    "WHERE T0.\"U_ParentDocEntry\" = @p0 OR T0.\"U_ChildDocEntry\" = @p0 ORDER BY T0.\"Code\"",
                    Convert.ToInt32(docEntry));
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// Per routing operation of the manufacturing order that has operation time recordings
            /// (DORBEFEN_OTR1, on the order's resource lines): the earliest recorded start, the
            /// latest recorded end (the latest start while no recording has ended) and the
            /// operation's line number (U_LineNum of DORBEFEN_MOR12), in that column order.
            /// </summary>
            public static CTRecordset GetMinAndMaxActualDateTimesForOperationsRelations(string token, int docEntry)
            {
                const string start = "ADD_SECONDS(T0.\"U_StartDate\", CAST(IFNULL(T0.\"U_StartTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_StartTime\", 0), 100) * 60)";
                const string end = "ADD_SECONDS(T0.\"U_EndDate\", CAST(IFNULL(T0.\"U_EndTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_EndTime\", 0), 100) * 60)";
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT MIN(" + start + ") AS \"MinActual\", IFNULL(MAX(" + end + "), MAX(" + start + ")) AS \"MaxActual\", " +
                    "CAST(T2.\"U_LineNum\" AS INTEGER) AS \"LineNum\" " +
                    "FROM \"@DORBEFEN_OTR1\" T0 " +
                    "INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"U_BaseEntry\" AND T1.\"U_LineNum\" = T0.\"U_BaseLineNum\" " +
                    "INNER JOIN \"@DORBEFEN_MOR12\" T2 ON T2.\"DocEntry\" = T1.\"DocEntry\" AND T2.\"U_RtgOprCode\" = T1.\"U_RtgOprCode\" " +
                    "WHERE T0.\"U_BaseEntry\" = @p0 AND T0.\"U_StartDate\" IS NOT NULL " +
                    "GROUP BY T2.\"U_LineNum\"",
                    docEntry);
                return rs;
            }

            /// <summary>
            /// The quantities of a routing operation of the manufacturing order, one row each: its
            /// type ("Planned": the operation's result quantity; "Actual", "Scraps", "Rework": the
            /// receipted, scrap and rework quantities of the time recordings on its resource lines)
            /// and the quantity.
            /// </summary>
            public static CTRecordset GetQuantities(string token, int docEntry, int rtgOprCode)
            {
                const string recordings = "FROM \"@DORBEFEN_OTR1\" R " +
                    "INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = R.\"U_BaseEntry\" AND T1.\"U_LineNum\" = R.\"U_BaseLineNum\" " +
                    "WHERE R.\"U_BaseEntry\" = @p0 AND T1.\"U_RtgOprCode\" = @p1";
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT 'Planned' AS \"Type\", CAST(IFNULL(T0.\"U_Result\", 0) AS FLOAT) AS \"Quantity\" FROM \"@DORBEFEN_MOR12\" T0 " +
                    "WHERE T0.\"DocEntry\" = @p0 AND T0.\"U_RtgOprCode\" = @p1 " +
                    "UNION ALL SELECT 'Actual', CAST(IFNULL(SUM(R.\"U_ReceiptedQty\"), 0) AS FLOAT) " + recordings + " " +
                    "UNION ALL SELECT 'Scraps', CAST(IFNULL(SUM(R.\"U_ScrapQty\"), 0) AS FLOAT) " + recordings + " " +
                    "UNION ALL SELECT 'Rework', CAST(IFNULL(SUM(R.\"U_ReworkQty\"), 0) AS FLOAT) " + recordings,
                    docEntry, rtgOprCode);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>The customer's own delivery time slot (no ship-to address); DateTime.MinValue when it holds none.</summary>
            public static DateTime GetValueOfDeliveryTime(string token, string cardCode)
            {
                return GetValueOfDeliveryTime(token, null, cardCode);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The delivery time slot of the customer's ship-to address (its U_DelTimeSlot), else of
            /// the customer; DateTime.MinValue when neither holds one.
            /// </summary>
            public static DateTime GetValueOfDeliveryTime(string token, string shipToAddress, string cardCode)
            {
                object time = null;
                if (!string.IsNullOrEmpty(shipToAddress))
                {
                    time = QueryManager.ExecuteSimpleQuery<object>(token, "CRD1", "U_DelTimeSlot", new[] { "CardCode", "Address", "AdresType" }, cardCode, shipToAddress, "S");
                }
                if (time == null || time is DBNull)
                {
                    time = QueryManager.ExecuteSimpleQuery<object>(token, "OCRD", "U_DelTimeSlot", "CardCode", cardCode);
                }
                if (time == null || time is DBNull)
                {
                    return DateTime.MinValue;
                }
                return DateAndTimeConversionsToolClass.ConvertTimeAsNumberToDateTimeObject(time);
            }

            /// <summary>
            /// The receive lead time ("hours:minutes", U_RLeadTime) from delivery to the customer's
            /// receipt: of the ship-to address, else of the customer, else of the warehouse (when
            /// <paramref name="byWarehouse"/>), else the company's default. It is a plain span, so the
            /// date it is counted from and the direction (<paramref name="fromDelivery"/>: added to a
            /// delivery, or taken from a receipt) do not change it.
            /// </summary>
            public static TimeSpan GetValueOfReceiveLeadTime(string token, string shipToAddress, string cardCode, string whsCode, bool byWarehouse, DateTime date, bool fromDelivery = true)
            {
                string leadTime = null;
                if (!string.IsNullOrEmpty(shipToAddress))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "CRD1", "U_RLeadTime", new[] { "CardCode", "Address", "AdresType" }, cardCode, shipToAddress, "S");
                }
                if (string.IsNullOrWhiteSpace(leadTime) && !string.IsNullOrEmpty(cardCode))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "OCRD", "U_RLeadTime", "CardCode", cardCode);
                }
                if (string.IsNullOrWhiteSpace(leadTime) && byWarehouse && !string.IsNullOrEmpty(whsCode))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "OWHS", "U_RLeadTime", "WhsCode", whsCode);
                }
                if (string.IsNullOrWhiteSpace(leadTime))
                {
                    leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "OADP", "U_RLeadTime");
                }
                return DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(leadTime);
            }
        }
    }
}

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
                    if (order.GetByKey(docEntry.ToString()) != 0)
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

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// Per resource line of the manufacturing order that has operation time recordings
            /// (DORBEFEN_OTR1 on the order, U_BaseLineNum = U_LineNum of DORBEFEN_MOR16), one row
            /// each: the line number and the quantity receipted on it, in that column order.
            /// </summary>
            public static CTRecordset GEtReceiptedQuantityForMOR(string token, int docEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT CAST(T0.\"U_BaseLineNum\" AS INTEGER) AS \"LineNum\", " +
                    "CAST(SUM(COALESCE(T0.\"U_ReceiptedQty\", 0)) AS FLOAT) AS \"ReceiptedQty\" " +
                    "FROM \"@DORBEFEN_OTR1\" T0 WHERE T0.\"U_BaseEntry\" = @p0 AND T0.\"U_BaseLineNum\" IS NOT NULL " +
                    "GROUP BY T0.\"U_BaseLineNum\"",
                    docEntry);
                return rs;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The internal lead time of an item's revision (U_ILeadTime of its item details revision
            /// line, a lead time text), by which the order recommendation moves a row's due date back;
            /// zero when the revision gives none. A judgement: the partner, warehouse, date and the two
            /// flags the callers pass change nothing, as no file tells how they would.
            /// </summary>
            public static TimeSpan GetValueOfInternalLeadTime(string token, string plantCode, string cardCode, string itemCode,
                string revision, string warehouseCode, DateTime dateTime, bool flag1, bool flag2)
            {
                string leadTime = QueryManager.ExecuteSimpleQuery<string>(token, "@DORBEFEN_IDT1", "U_ILeadTime",
                    new[] { "U_ParentItemCode", "U_Code" }, new object[] { itemCode, revision });
                return string.IsNullOrEmpty(leadTime) ? TimeSpan.Zero : DateAndTimeConversionsToolClass.ConvertLeadTimeToTimeSpan(leadTime);
            }

            /// <summary>The internal lead time of the item's revision, as above, by the names the scheduling board's add rows dialog gives.</summary>
            public static TimeSpan GetValueOfInternalLeadTime(string itemCode, string revision, string warehouse, DateTime requiredDate, string token = "")
            {
                return GetValueOfInternalLeadTime(token, string.Empty, string.Empty, itemCode, revision, warehouse, requiredDate, true, true);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            // a resource line's setup start and run end (date and hhmm time fields)
            private const string OverloadLineStart = "ADD_SECONDS(T0.\"U_SetupStartDate\", CAST(IFNULL(T0.\"U_SetupStartTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_SetupStartTime\", 0), 100) * 60)";
            private const string OverloadLineEnd = "ADD_SECONDS(T0.\"U_RunEndDate\", CAST(IFNULL(T0.\"U_RunEndTime\", 0) / 100 AS INTEGER) * 3600 + MOD(IFNULL(T0.\"U_RunEndTime\", 0), 100) * 60)";

            /// <summary>
            /// The load of a resource between the start and the end, per manufacturing order: the
            /// minutes ("czas") that the order's active resource lines of the resource take within the
            /// period, from their setup start to their run end as stored; with the resource code and
            /// the order's DocEntry.
            /// </summary>
            public static CTRecordset GetResourceOverload(string token, DateTime start, DateTime end, string rscCode)
            {
                return Overload(token, "T0.\"U_RscCode\" = @p2", start, end, rscCode);
            }

            /// <summary>The load (as GetResourceOverload) of each resource of the resource group.</summary>
            public static CTRecordset GetResourceGroupOverload(string token, DateTime start, DateTime end, string rscGrpCode)
            {
                return Overload(token, "T0.\"U_RscCode\" IN (SELECT R.\"U_RscCode\" FROM \"@DORBEFEN_ORSC\" R WHERE R.\"U_RscGrpCode\" = @p2)", start, end, rscGrpCode);
            }

            private static CTRecordset Overload(string token, string resourceCondition, DateTime start, DateTime end, string code)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery(
                    "SELECT T0.\"U_RscCode\", T0.\"DocEntry\", CAST(SUM(SECONDS_BETWEEN(GREATEST(" + OverloadLineStart + ", @p0), LEAST(" + OverloadLineEnd + ", @p1))) / 60 AS INTEGER) AS \"czas\" " +
                    "FROM \"@DORBEFEN_MOR16\" T0 " +
                    "WHERE " + resourceCondition + " AND IFNULL(T0.\"U_Active\", 'Y') <> 'N' AND T0.\"U_SetupStartDate\" IS NOT NULL AND T0.\"U_RunEndDate\" IS NOT NULL " +
                    "AND " + OverloadLineStart + " < @p1 AND " + OverloadLineEnd + " > @p0 " +
                    "GROUP BY T0.\"U_RscCode\", T0.\"DocEntry\" ORDER BY T0.\"DocEntry\"",
                    start, end, code);
                return rs;
            }
        }
    }
}
