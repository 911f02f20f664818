/*
 * Collects, for the Gantt chart, the maintenance orders that occupy each given resource, and maps
 * resource codes to the Code keys of two user tables. GetMaintenanceOrders runs one scheduling
 * query per resource and turns each row into a time interval. Rows for the same DocEntry are
 * merged into one MaintenanceOrder that lists every resource it uses. The two lookup helpers each
 * run a simple IN query on their table and return the Code column. Each recordset is read row by
 * row with MoveNext and disposed by its using block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.WIP;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.Enums;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.Consts;
using CylaLia.ProcessForce.Gantt.NEW.Data.WorkingCalendar;
using CylaLia.ProcessForce.Gantt.Parameters.Gantt;
using CylaLia.ProcessForce.Scheduling.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        

        /// <summary>
        /// Returns one entry per distinct DocEntry found across all resources, in order of first
        /// appearance; an empty resource list yields an empty list without querying.
        /// </summary>
        private static List<MaintenanceOrder> GetMaintenanceOrders(List<EResource> resources)
        {
            var retVal = new List<MaintenanceOrder>();
            foreach (var rsc in resources)
            {
                using (var rec = CylaLia.ProcessForce.API.Queries.Query.SchedulingQueries.GetLoadAvalibliForResourceFromMO("", rsc.ResourceCode))
                {
                    for (var i = 0; i < rec.RecordCount; i++)
                    {
                        // Start and end are each combined from a separate date column and time
                        // column; DocNum labels the interval.
                        var sched = new TimeInterval(SqlCommandTool.GetDateTime(rec.Fields.Item("U_SchStartDate").Value, rec.Fields.Item("U_SchStartTime").Value),
                                                    SqlCommandTool.GetDateTime(rec.Fields.Item("U_SchEndDate").Value, rec.Fields.Item("U_SchEndTime").Value), rec.Fields.Item("DocNum").Value.ToString());
                        // Validate runs only for intervals of positive length; others fall through
                        // to the skip test below.
                        if (sched.Duration > TimeSpan.Zero)
                            sched.Validate();
                        // A zero-length or inverted schedule does not occupy the resource, so the
                        // row is skipped, but the cursor must still advance or the next iteration
                        // would read the same row.
                        if (sched.FromDate >= sched.ToDate)
                        {
                            rec.MoveNext();
                            continue;
                        }
                        // When an order already exists, only this resource code is appended. Its
                        // StartTime and EndTime stay as taken from the first row, so later rows do
                        // not widen them. The same code can be added twice if one resource returns
                        // several rows for one order.
                        if (retVal.Any(p => p.DocEntry == rec.Fields.Item("DocEntry").Value))
                        {
                            retVal.First(p => p.DocEntry == rec.Fields.Item("DocEntry").Value).ResourcesCodes.Add(rsc.ResourceCode);
                        }
                        else
                        {
                            retVal.Add(new MaintenanceOrder
                            {
                                DocEntry = rec.Fields.Item("DocEntry").Value,
                                DocNum = rec.Fields.Item("DocNum").Value,
                                ResourcesCodes = new List<string> { rsc.ResourceCode },
                                StartTime = sched.FromDate,
                                EndTime = sched.ToDate

                            });
                        }
                        rec.MoveNext();
                    }
                }
            }
            return retVal;
        }

        private static List<string> GetUdoCodeByResourceCode(List<string> rscLsist)
        {
            var retval = new List<string>();
            // An empty list returns at once, so no IN statement is generated from zero values.
            if (!rscLsist.Any())
                return retval;

            var qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORSC";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_RscCode");
            using (var rec = qm.ExecuteSimpleParameters("", QueryManager.GenerateSqlInStatment(rscLsist)))
            {
                for (var i = 0; i < rec.RecordCount; i++)
                {
                    // Item(0) is the only requested result field, Code.
                    retval.Add(rec.Fields.Item(0).Value);
                    rec.MoveNext();
                }
            }
            return retval;
        }

        private static List<string> GetUdoCallendarCodeByResourceCode(List<string> rscLsist)
        {
            var retval = new List<string>();
            // Same early return as above: no query runs for an empty list.
            if (!rscLsist.Any())
                return retval;

            var qm = new QueryManager();
            // Same lookup pattern, but on the calendar table, matched by U_ResourceCode instead of
            // U_RscCode.
            qm.SimpleTableName = "@DORBEFEN_ORCL";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_ResourceCode");
            using (var rec = qm.ExecuteSimpleParameters("", QueryManager.GenerateSqlInStatment(rscLsist)))
            {
                for (var i = 0; i < rec.RecordCount; i++)
                {
                    retval.Add(rec.Fields.Item(0).Value);
                    rec.MoveNext();
                }
            }
            return retval;
        }
    }
}
