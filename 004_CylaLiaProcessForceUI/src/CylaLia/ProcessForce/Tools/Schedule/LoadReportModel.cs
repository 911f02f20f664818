/*
 * Gathers per-resource load data from the database for a load report and merges it into the list
 * of resources taken from the scheduling board. GetResourcesFromDb first asks the database for the
 * first and last dates that match the input filters. It widens that range to whole weeks or whole
 * months according to the chosen period, then fetches the loads over that range. Finally it
 * attaches each load dictionary to the matching ResourceLoad, adding entries for resources not yet
 * listed.
 */
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// Holds the filter ranges, the status flags and the period choice that GetResourcesFromDb
        /// passes to both database queries.
        /// </summary>
        public InputSettings inputSettings;
        /// <summary>
        /// Shared list that GetResourcesFromDb reads and extends; entries already present keep
        /// their other data and only have ValuesFromDb replaced.
        /// </summary>
        public List<ResourceLoad> resourcesFromSchedulingBoard;
        internal DateTime startOfPeriodForDbResources;
        internal DateTime endOfPeriodForDbResources;
        public LoadReportModel()
        {
            inputSettings = new InputSettings();
            resourcesFromSchedulingBoard = new List<ResourceLoad>();
        }

        /// <summary>
        /// If IncludeScheduled is off or the date query returns false, the list is left unchanged
        /// and the out values keep the sentinels set below.
        /// </summary>
        internal void GetResourcesFromDb(List<int> docEntriesToOmit, out DateTime startWeek, out DateTime endWeek)
        {
            try
            {
                // MaxValue and MinValue mark an empty range, so a caller can tell that no dates
                // were found.
                startWeek = DateTime.MaxValue;
                endWeek = DateTime.MinValue;
                if (inputSettings.IncludeScheduled)
                {
                    DateTime start = DateTime.MaxValue, end = DateTime.MinValue;
                    if (Query.SchedulingQueries.GetFirstAndLastDateForResourcesLoadFromDatabase(string.Empty, docEntriesToOmit, inputSettings.DocumentNoFrom, inputSettings.DocumentNoTo, inputSettings.ItemFrom, inputSettings.ItemTo
                            , inputSettings.PlannedEndFrom, inputSettings.PlannedEndTo, inputSettings.PlannedStartFrom, inputSettings.PlannedStartTo, inputSettings.RequiredDateFrom, inputSettings.RequiredDateTo
                            , inputSettings.ResourceFrom, inputSettings.ResourceTo, inputSettings.ResourceGroup, inputSettings.Released, inputSettings.Scheduled, inputSettings.Started
                            , out start, out end))
                    {
                        switch (inputSettings.Periods)
                        {
                            case RscLoadPeriod.Weeks:
                                start = GetBeginningOfTheWeek(start);
                                // Only the date part is kept, so the range runs from midnight of
                                // the week's first day to midnight of the day GetEndOfTheWeek
                                // returns.
                                startWeek = new DateTime(start.Year, start.Month, start.Day, 0, 0, 0);
                                end = GetEndOfTheWeek(end);
                                endWeek = new DateTime(end.Year, end.Month, end.Day, 0, 0, 0);
                                break;

                            case RscLoadPeriod.Months:
                                // For example, a start on the 17th of a month becomes the 1st of
                                // that month at 00:00:00.
                                startWeek = new DateTime(start.Year, start.Month, 1, 0, 0, 0);
                                // An end on the 9th of month 5 becomes the 1st of month 6; taking
                                // off one second gives 23:59:59 on the last day of month 5, so the
                                // whole last month is covered.
                                var tmpTime = new DateTime(end.Year, end.Month, 1, 0, 0, 0).AddMonths(1);
                                endWeek = tmpTime.AddSeconds(-1);
                                break;

                            // For any other period the out values take the found dates as they
                            // are and go to the load query.
                            default:
                                startWeek = start;
                                endWeek = end;
                                break;
                        }
                        // The period is passed as its integer value, and the same omit list and
                        // filters as the date query are passed, so both queries see the same
                        // orders.
                        var rscs = Query.SchedulingQueries.GetResourcesLoadFromDatabase(String.Empty
                                , startWeek, endWeek, (int)inputSettings.Periods
                                , docEntriesToOmit, inputSettings.DocumentNoFrom, inputSettings.DocumentNoTo, inputSettings.ItemFrom
                            , inputSettings.ItemTo, inputSettings.PlannedEndFrom, inputSettings.PlannedEndTo, inputSettings.PlannedStartFrom, inputSettings.PlannedStartTo
                            , inputSettings.RequiredDateFrom, inputSettings.RequiredDateTo, inputSettings.ResourceFrom, inputSettings.ResourceTo, inputSettings.ResourceGroup
                            , inputSettings.Released, inputSettings.Scheduled, inputSettings.Started);

                        // Clearing every board resource first means that a resource the query no
                        // longer returns ends with an empty dictionary instead of values from an
                        // earlier call.
                        foreach (var rs in resourcesFromSchedulingBoard)
                        {
                            rs.ValuesFromDb = new Dictionary<DateTime, API.Queries.Scheduling.Avalibility>();
                        }

                        foreach (var rsc in rscs)
                        {
                            // Matching is by ResourceCode alone; if the list holds duplicates,
                            // only the first one gets the values.
                            if (resourcesFromSchedulingBoard.Any(x => x.ResourceCode == rsc.Key))
                            {
                                resourcesFromSchedulingBoard.First(x => x.ResourceCode == rsc.Key).ValuesFromDb = rsc.Value.Item5;
                            }
                            else
                            {
                                // Item1 to Item4 go to the constructor with false as its last
                                // argument, and Item5 is assigned on the next line once the entry
                                // has been added.
                                resourcesFromSchedulingBoard.Add(new ResourceLoad(rsc.Key, rsc.Value.Item1, rsc.Value.Item2, rsc.Value.Item3, rsc.Value.Item4, false));
                                resourcesFromSchedulingBoard.First(x => x.ResourceCode == rsc.Key).ValuesFromDb = rsc.Value.Item5;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Searches all routing operation resource lines of the same manufacturing order for the
        /// line whose U_LineNum equals this line's U_MachineLineNum. It returns null when no line
        /// matches.
        /// </summary>
        private IManufacturingOrderRoutingOperationResources GetMachineFromTool(IManufacturingOrderRoutingOperationResources rscLine)
        {
            return ((rscLine as ManufacturingOrderRoutingOperationResources).BaseUdo as IManufacturingOrder).RoutingOperationResources.FirstOrDefault(p => p.U_LineNum == rscLine.U_MachineLineNum);
        }
    }
}
