/*
 * Builds the load report's per-resource reserved setup and run intervals from a set of
 * manufacturing orders. It narrows the shared resourcesFromSchedulingBoard list to the resources
 * used by the filtered orders and clears their intervals. Non-tool resources then take times from
 * stored operation dates, with fixtures using their linked machine's dates. Tool resources get
 * times computed from the operation start and the tool's effort. Resource group codes and names
 * are filled in last.
 */
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.API.Notifications;
using CylaLia.ProcessForce.API.Queries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// Must run after resourcesFromSchedulingBoard is populated, because entries not used by
        /// the orders are removed from it and missing ones are appended.
        /// </summary>
        public void LoadResourcesFromSchedulingModel(List<IManufacturingOrder> mors)
        {
            mors = FilterMors(mors);
            // Keys are resource codes. Each value holds every routing resource line with that code
            // across the orders.
            var rscs = GetFilteredResourcesFromMors(mors);

            // Board resources that no filtered order uses are dropped, so the report shows only
            // loaded resources.
            resourcesFromSchedulingBoard = resourcesFromSchedulingBoard.Where(x => rscs.Keys.Contains(x.ResourceCode)).ToList();

            //prepare periods
            foreach (var r in resourcesFromSchedulingBoard)
            {
                // The interval lists are replaced rather than appended to, so calling this again
                // does not double-count earlier reservations.
                r.ReservedRunTimes = new List<TimeIntervalRate>();
                r.ReservedSetupTimes = new List<TimeIntervalRate>();
            }

            //add missing rsc
            foreach (var rsc in rscs
                .Where(x => x.Value[0].U_RscType != ResourceType.rtTool).ToList())
            {
                // The new ResourceLoad is only kept when the board lacks this code. Otherwise the
                // existing entry receives the intervals.
                if (!string.IsNullOrEmpty(rsc.Key) && rsc.Value != null && rsc.Value.Count > 0)
                {
                    var res = new ResourceLoad(rsc.Key, rsc.Value[0].ResourceName, "", "", rsc.Value[0].U_RscType, false);

                    //add missing reourse 
                    if (!resourcesFromSchedulingBoard.Any(x => x.ResourceCode == rsc.Key))
                        resourcesFromSchedulingBoard.Add(res);
                    else
                        res = resourcesFromSchedulingBoard.First(x => x.ResourceCode == rsc.Key);


                    // The type of a group is judged by its first line only, in the Where above.
                    if (res.ResourceType == ResourceType.rtFixture)
                    {
                        foreach (var r in rsc.Value)
                        {
                            // Lines with no linked machine add no interval.
                            var machine = GetMachineFromTool(r);
                            if (machine == null) continue;

                            res.ReservedSetupTimes.Add
                                (
                                    new TimeIntervalRate(GetDateTime(machine.U_SetupStartDate, machine.U_SetupStartTime),
                                        GetDateTime(machine.U_SetupEndDate, machine.U_SetupEndTime), machine.U_NrOfResources)
                                );
                            res.ReservedRunTimes.Add
                                (
                                    new TimeIntervalRate(GetDateTime(machine.U_RunStartDate, machine.U_RunStartTime),
                                        GetDateTime(machine.U_RunEndDate, machine.U_RunEndTime), machine.U_NrOfResources)
                                );
                        }
                        // Skips the generic AddRange below, so fixture lines never contribute
                        // their own dates.
                        continue;
                    }




                    // Each resource line adds one setup and one run interval from its own stored
                    // dates, weighted by U_NrOfResources.
                    res.ReservedSetupTimes.AddRange(rsc.Value.Select(x => new TimeIntervalRate(GetDateTime(x.U_SetupStartDate, x.U_SetupStartTime),
                        GetDateTime(x.U_SetupEndDate, x.U_SetupEndTime), x.U_NrOfResources)).ToList());

                    res.ReservedRunTimes.AddRange(rsc.Value.Select(x => new TimeIntervalRate(GetDateTime(x.U_RunStartDate, x.U_RunStartTime),
                       GetDateTime(x.U_RunEndDate, x.U_RunEndTime), x.U_NrOfResources)).ToList());

                }
            }

            // Tools have no stored times. Setup and run are laid out through a scheduler bound to
            // just this tool's code.
            foreach (var rsc in rscs
                .Where(x => x.Value[0].U_RscType == ResourceType.rtTool).ToList())
            {
                var mys = new MultiResourceScheduler("", new List<string>() { rsc.Key });

                if (!string.IsNullOrEmpty(rsc.Key) && rsc.Value != null && rsc.Value.Count > 0)
                {
                    if (!resourcesFromSchedulingBoard.Any(x => x.ResourceCode == rsc.Key))
                        resourcesFromSchedulingBoard.Add(new ResourceLoad(rsc.Key, rsc.Value[0].ResourceName, "", "", rsc.Value[0].U_RscType, false));

                    foreach (var r in rsc.Value)
                    {
                        var startDate = GetOperationStartFromResource(r);
                        var rscEfficiency = (r as ManufacturingOrderRoutingOperationResources).CalculateResurceEffort(r.U_Qty);
                        // The finish comes from the scheduler's calendar, not from simple
                        // addition. A null finish or a zero-length span adds no setup interval.
                        var finishDate = mys.GetFinish(startDate, rscEfficiency.SetupTime);

                        //file setup time

                        if (finishDate.HasValue && startDate != finishDate)
                            resourcesFromSchedulingBoard.Where(x => x.ResourceCode == rsc.Key)
                                .First().ReservedSetupTimes.Add(new TimeIntervalRate(startDate, finishDate.Value, r.U_NrOfResources));

                        // Run time follows setup. For example, an operation starting 08:00 whose
                        // setup finishes at 09:00 gets its run scheduled from 09:00. If no setup
                        // span was found, the run starts at 08:00.
                        var newStart = (finishDate.HasValue && startDate != finishDate ? finishDate.Value : startDate);
                        var proposedFinishDate = mys.GetFinish(newStart, rscEfficiency.RunTime);

                        if (proposedFinishDate.HasValue && newStart != proposedFinishDate)
                            resourcesFromSchedulingBoard.Where(x => x.ResourceCode == rsc.Key)
                                .First().ReservedRunTimes.Add(new TimeIntervalRate(newStart, proposedFinishDate.Value, r.U_NrOfResources));
                    }
                }
            }

            // The group lookup is skipped when no resources remain, so no query runs with an empty
            // list.
            var resourcesCode = resourcesFromSchedulingBoard.Select(x => x.ResourceCode).ToList();
            if (resourcesCode.Count > 0)
            {
                var names = API.Queries.Query.SchedulingQueries.GetResourceGroups(string.Empty, resourcesCode);
                foreach (var pair in names)
                {
                    if (resourcesFromSchedulingBoard.Any(x => x.ResourceCode == pair.Key))
                    {
                        // Item1 becomes the group code and Item2 the group name. Codes returned
                        // for resources not on the board are ignored.
                        resourcesFromSchedulingBoard.First(x => x.ResourceCode == pair.Key).ResourceGroup = pair.Value.Item1;
                        resourcesFromSchedulingBoard.First(x => x.ResourceCode == pair.Key).ResourceGroupName = pair.Value.Item2;
                    }
                }
            }
        }

        /// <summary>
        /// The start is taken from the parent operation's start date and time, not from the
        /// resource line itself.
        /// </summary>
        private DateTime GetOperationStartFromResource(IManufacturingOrderRoutingOperationResources x)
        {
            return GetDateTime((x as ManufacturingOrderRoutingOperationResources).ParentOperation.U_OperStartDate,
                (x as ManufacturingOrderRoutingOperationResources).ParentOperation.U_OperStartTime);

        }

        /// <summary>
        /// Applies the report's resource range and group settings. Each empty setting leaves that
        /// filter off.
        /// </summary>
        private Dictionary<string, List<IManufacturingOrderRoutingOperationResources>> GetFilteredResourcesFromMors(List<IManufacturingOrder> mors)
        {
            var resources = mors.SelectMany(x => x.RoutingOperationResources.Where(z => true)
                                                        .Select(q => q));

            if (!string.IsNullOrEmpty(inputSettings.ResourceFrom))
            {
                // Both bounds are inclusive and use string.Compare. With From "M01" and To "M05",
                // code "M03" is kept.
                resources = resources.Where(x => string.Compare(x.U_RscCode, inputSettings.ResourceFrom) >= 0);
            }
            if (!string.IsNullOrEmpty(inputSettings.ResourceTo))
            {
                resources = resources.Where(x => string.Compare(x.U_RscCode, inputSettings.ResourceTo) <= 0);
            }

            if (!string.IsNullOrEmpty(inputSettings.ResourceGroup))
            {
                // Keeps only lines whose code appears among the resources the query returns for
                // the chosen group.
                var resourcesInThisGroup = API.Queries.Query.SchedulingQueries.GetAllResourcesInCertainGroup(string.Empty, new List<string> { inputSettings.ResourceGroup });
                resources = resources.Where(x => resourcesInThisGroup.Contains(x.U_RscCode));
            }

            return resources.GroupBy(x => x.U_RscCode).ToDictionary(g => g.Key, g => g.ToList());
        }
    }
}
