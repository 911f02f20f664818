/*
 * Turns loaded planning records into the data a Gantt chart draws. GetAllResourcesFast converts
 * resources fetched in one bulk call into EResource objects with calendars and planning info, and
 * fills both the caller's extendedInfos dictionary and the static _resources name map.
 * GetNormalizeData reads per-operation date and time rows for a set of base entries.
 * ValidateManufacturingOrders drops unusable orders from the caller's list in place and reports
 * their numbers. GetMORSDAtaBulk converts orders in parallel, then pads zero-length steps, then
 * may freeze orders depending on a configuration value.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.Resource;

using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Gantt.NEW.Data.Enums;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Scheduling.Task;
using PostSharp.Patterns.Diagnostics;
using SchedulingTaskStatus = CylaLia.ProcessForce.API.Scheduling.Helpers.TaskStatusHelper;
using GanttManufacturingOrder = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrder;
using GanttTaskStatus = CylaLia.ProcessForce.Scheduling.Task.TaskStatus;

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    internal partial class GantDataPreparer
    {
        /// <summary>
        /// Resource codes are mapped by GetUdoCodeByResourceCode and fetched in one bulk call; each
        /// returned resource yields one EResource and one extendedInfos entry keyed by its resource
        /// code.
        /// </summary>
        private static List<EResource> GetAllResourcesFast(List<string> rsclst, ref Dictionary<string, ExctendedInformations> extendedInfos)
        {
            var result = new List<EResource>();
            var res = BulkUdoConverter.GetBulkObjects<string, IResource>(string.Empty, ObjectTypes.Resource,
                                                                         GetUdoCodeByResourceCode(rsclst));

            foreach (var resource in res)
            {
                EResource eResource = new EResource();

                // Two lists come from the same planning rows: AdditionalData keeps line number and
                // info name for the resource, while this list pairs the name with a query or
                // variable and goes into ExctendedInformations.
                List<AdditionalTaskDataElem> additionalDataForEResource = new List<AdditionalTaskDataElem>();
                eResource.AdditionalData = new List<AdditionalResourceData>();
                // Rows with an empty U_PlanningInfo are left out of both lists.
                foreach (var pin in resource.PlanningInformation.Where((p) => !string.IsNullOrEmpty(p.U_PlanningInfo)))
                {
                    eResource.AdditionalData.Add(new AdditionalResourceData(pin.U_LineNum, pin.U_PlanningInfo));
                    // When the SQL query flag is Yes the value is the query text; for any other
                    // flag value it is the SQL variable.
                    if (pin.U_IsSqlQueryEnabled == API.Enumerators.YesNoType.Yes)
                    {
                        additionalDataForEResource.Add(new AdditionalTaskDataElem() { Name = pin.U_PlanningInfo, Value = pin.U_SqlQuery });
                    }
                    else
                    {
                        additionalDataForEResource.Add(new AdditionalTaskDataElem() { Name = pin.U_PlanningInfo, Value = pin.U_SqlVariable });
                    }
                }
                ExctendedInformations ext = new ExctendedInformations(resource.U_Wrnng, additionalDataForEResource);
                // Dictionary.Add throws on a key already present, so a resource code repeated in
                // the bulk result, or already in the dictionary passed in, stops the whole load.
                extendedInfos.Add(resource.U_RscCode, ext);

                eResource.InfiniteResource = resource.U_Infinite == API.Enumerators.YesNoType.Yes;
                eResource.ResourceCode = resource.U_RscCode;
                eResource.ResourceName = resource.U_RscName;
                // _resources is static and shared, so the check lets repeated loads pass; the name
                // stored first for a code is kept.
                if (!_resources.ContainsKey(resource.U_RscCode))
                {
                    _resources.Add(resource.U_RscCode, resource.U_RscName);
                }
                // Converted through int, so this relies on the numeric values of the two resource
                // type enums lining up.
                eResource.ResourceType = (ResourceType)((int)resource.U_RscType);
                eResource.ResourceGroupCode = resource.U_RscGrpCode;
                eResource.ResourceGroupName = resource.DS_RscGrpName;
                // Each label falls back to "Info n" when empty, while the matching InfoActive flag
                // is true only when the value itself is present.
                eResource.InfoLabel1 = string.IsNullOrEmpty(resource.U_LInfo1) ? "Info 1" : resource.U_LInfo1;
                eResource.InfoLabel2 = string.IsNullOrEmpty(resource.U_LInfo2) ? "Info 2" : resource.U_LInfo2;
                eResource.InfoLabel3 = string.IsNullOrEmpty(resource.U_LInfo3) ? "Info 3" : resource.U_LInfo3;
                eResource.InfoLabel4 = string.IsNullOrEmpty(resource.U_LInfo4) ? "Info 4" : resource.U_LInfo4;
                eResource.InfoLabel5 = string.IsNullOrEmpty(resource.U_LInfo5) ? "Info 5" : resource.U_LInfo5;
                eResource.InfoLabel6 = string.IsNullOrEmpty(resource.U_LInfo6) ? "Info 6" : resource.U_LInfo6;
                eResource.InfoLabel7 = string.IsNullOrEmpty(resource.U_LInfo7) ? "Info 7" : resource.U_LInfo7;
                eResource.InfoLabel8 = string.IsNullOrEmpty(resource.U_LInfo8) ? "Info 8" : resource.U_LInfo8;
                eResource.InfoActive1 = !string.IsNullOrEmpty(resource.U_Info1);
                eResource.InfoActive2 = !string.IsNullOrEmpty(resource.U_Info2);
                eResource.InfoActive3 = !string.IsNullOrEmpty(resource.U_Info3);
                eResource.InfoActive4 = !string.IsNullOrEmpty(resource.U_Info4);
                eResource.InfoActive5 = !string.IsNullOrEmpty(resource.U_Info5);
                eResource.InfoActive6 = !string.IsNullOrEmpty(resource.U_Info6);
                eResource.InfoActive7 = !string.IsNullOrEmpty(resource.U_Info7);
                eResource.InfoActive8 = !string.IsNullOrEmpty(resource.U_Info8);
                eResource.Info1 = resource.U_Info1;
                eResource.Info2 = resource.U_Info2;
                eResource.Info3 = resource.U_Info3;
                eResource.Info4 = resource.U_Info4;
                eResource.Info5 = resource.U_Info5;
                eResource.Info6 = resource.U_Info6;
                eResource.Info7 = resource.U_Info7;
                eResource.Info8 = resource.U_Info8;
                eResource.SortSettings = resource.U_GSort;
                eResource.Callendar = new ECallendar();
                // The calendar is loaded with a separate document call for each resource, after
                // the bulk resource fetch.
                IResourceCalendar callendar = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                callendar.GetByResourceCode(resource.U_RscCode);
                eResource.Callendar.CalendarCode = callendar.Code;
                eResource.Callendar.WorkingHours = new List<ETimeInterval>();
                // A count of zero or less is treated as one available resource.
                eResource.AvailableResources = resource.U_AvailbleResources > 0 ? resource.U_AvailbleResources : 1;
                // PartsInfinite resources keep an empty WorkingHours list, and Exceptions and
                // Holidays are not assigned here.
                if (eResource.ResourceType != ResourceType.PartsInfinite)
                {
                    foreach (var wh in callendar.WorkingHours.Where((p) => p.IsRowFilled()))
                    {
                        var from = wh.U_FromTime;
                        var to = wh.U_ToTime;
                        ETimeInterval interval = new ETimeInterval();
                        interval.Day = wh.U_Day;
                        //check if 24 to is set then substract milisecond to avoid going on next day
                        if (to.Minute == 0 && to.Hour == 0)
                        {
                            // Only hour and minute are tested, so a to time of 00:00 is read as
                            // end of day: midnight of the to date plus 24 hours minus 1 ms gives
                            // 23:59:59.999 on that same date.
                            var t = new DateTime(to.Year, to.Month, to.Day);
                            t = t.AddHours(24);
                            to = t.AddMilliseconds(-1);
                        }
                        interval.StartDate = from;
                        interval.EndDate = to;

                        eResource.Callendar.WorkingHours.Add(interval);
                    }

                    // Each filled exception row is built by combining its date with its from and
                    // to times through GetDateTime.
                    eResource.Callendar.Exceptions = callendar.WorkingHoursExceptions.Where((p) => p.IsRowFilled()).Select((k) => new ETimeInterval()
                    {
                        StartDate = GetDateTime(k.U_Date, k.U_FromTime),
                        EndDate = GetDateTime(k.U_Date, k.U_ToTime),
                        Remarks = k.U_Remarks
                    }).ToList();

                    // A holiday covers a full day, from U_Date to 24 hours after it.
                    eResource.Callendar.Holidays = callendar.Holidays.Where((p) => p.IsRowFilled()).Select((k) => new ETimeInterval()
                    {
                        StartDate = k.U_Date,
                        EndDate = k.U_Date.AddHours(24),
                        Remarks = k.U_Remarks
                    }).ToList();
                }
                result.Add(eResource);
            }
            return result;
        }

        private static List<PlanningNormalizatiionData> GetNormalizeData(List<int> docentrysToLoad)
        {
            var result = new List<PlanningNormalizatiionData>();
            QueryManager qManager = new QueryManager();

            qManager.SimpleTableName = "@DORBEFEN_OPNO";
            qManager.SetSimpleResultFields(new string[]
                {
                    "U_BaseEntry",
                    "U_BaseLine",
                    "U_RscCpde",
                    "U_RunStartDate",
                    "U_RunStartTime",
                    "U_SetupStartDate",
                    "U_SetupStartTime",
                    "U_QueueStartDate",
                    "U_QueueStartTime",
                    "U_StockStartDate",
                    "U_StockStartTime",
                    "U_RunEndDate",
                    "U_RunEndTime",
                    "U_SetupEndDate",
                    "U_SetupEndTime",
                    "U_QueueEndDate",
                    "U_QueueEndTime",
                    "U_StockEndDate",
                    "U_StockEndTime",
                    "U_ToRunStartDate",
                    "U_ToRunStartTime",
                    "U_ToSetupStartDate",
                    "U_ToSetupStartTime",
                    "U_ToQueueStartDate",
                    "U_ToQueueStartTime",
                    "U_ToStockStartDate",
                    "U_ToStockStartTime",
                    "U_ToRunEndDate",
                    "U_ToRunEndTime",
                    "U_ToSetupEndDate",
                    "U_ToSetupEndTime",
                    "U_ToQueueEndDate",
                    "U_ToQueueEndTime",
                    "U_ToStockEndDate",
                    "U_ToStockEndTime"
                });
            qManager.SetSimpleWhereFields("U_BaseEntry");
            // The IN list built from the entries is the only where parameter; the using block
            // disposes the recordset after reading.
            using (CTRecordset rs = qManager.ExecuteSimpleParameters(string.Empty, QueryManager.GenerateSqlInStatment(docentrysToLoad)))
            {
                // The loop counts on RecordCount and calls MoveNext after each construction, so
                // the constructor reads the current row.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    result.Add(new PlanningNormalizatiionData(rs));
                    rs.MoveNext();
                }
            }

            return result;
        }

        /// <summary>
        /// Removes orders that have a filled machine row whose setup start is MinValue, MaxValue or
        /// OLE date zero, or that have no filled active resource row, or whose check throws;
        /// returns the removed DocNums joined by commas.
        /// </summary>
        private static string ValidateManufacturingOrders(ref List<IManufacturingOrder> inList)
        {
            // Orders are collected first and removed after the loop, since removing from a List
            // while enumerating it with foreach throws.
            var listToRemove = new List<IManufacturingOrder>();
            foreach (var inElement in inList)
            {
                try
                {
                    if (inElement.RoutingOperationResources.Any(p =>
                                                                (p as API.Core.ChildBeans).IsRowFilled() &&
                                                                 p.U_RscType == API.Enumerators.ResourceType.Machine &&
                                                                 (p.U_SetupStartDate == DateTime.MinValue ||
                                                                  p.U_SetupStartDate == DateTime.MaxValue ||
                                                                  p.U_SetupStartDate == DateTime.FromOADate(0))))
                    {
                        //IF has any machine with setup start date empty
                        listToRemove.Add(inElement);
                        // Skipping the second check keeps an order from being added to the removal
                        // list twice.
                        continue;
                    }

                    if (!inElement.RoutingOperationResources.Any((p) => (p as API.Core.ChildBeans).IsRowFilled() &&
                                                                         p.U_Active == API.Enumerators.YesNoType.Yes))
                        listToRemove.Add(inElement); //none routing operations resources
                }
                catch (Exception)
                {
                    // Any exception while reading an order's resources also drops that order.
                    listToRemove.Add(inElement);
                }
            }

            // Each number is followed by a comma, so two removals give e.g. "12,15," and none
            // gives an empty string.
            var mors = new StringBuilder();
            foreach (var i in listToRemove)
            {
                inList.Remove(i);
                mors.AppendFormat("{0},", i.DocNum);
            }
            return mors.ToString();
        }

        /// <summary>
        /// Sales order data is fetched once, each order is converted in parallel, and the results
        /// are then adjusted one by one; the progress text and position move forward once per
        /// stage.
        /// </summary>
        internal static List<GanttManufacturingOrder> GetMORSDAtaBulk(List<IManufacturingOrder> loadedMors, List<SchedulingTaskStatus> taskStatuses, Dictionary<string, ExctendedInformations> extendedInformation)
        {
            pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadGetSalesOrderData"));
            pbManager.NextPosition();
            // The sales order list is shared read-only by all parallel conversions.
            List<SalesOrder> salesreference = GetSalesOrderData(loadedMors.Select((p) => p.DocEntry).ToList());
            // BlockingCollection accepts adds from several worker threads, so results arrive in
            // completion order, not in the order of loadedMors.
            var endlist = new BlockingCollection<GanttManufacturingOrder>();

            pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadSerializingManufacturingOrders"));
            pbManager.NextPosition();
            Parallel.ForEach(loadedMors, (item) =>
            {
                try
                {
                    // A null result from getMor leaves the order out without any message.
                    var mor = getMor(item, extendedInformation, salesreference, taskStatuses);
                    if (mor != null)
                    {
                        endlist.Add(mor);
                    }
                }
                catch (Exception ex)
                {
                    // A failing order shows its message and is left out, while the other orders
                    // keep converting.
                    ConnectionHolder.Application.MessageBox(ex.Message, 1, "Ok", "", "");
                }
            });

            pbManager.SetText(Translation.GetTranslatedMessage("DORBEFEN_LoadNormalizingManufacturingOrders"));
            pbManager.NextPosition();
            // Parallel.ForEach returns only when every conversion has finished, so this pass sees
            // the full collection.
            foreach (var mor in endlist)
            {
                foreach (var resource in mor.Resources)
                {
                    // A step with zero setup and run time would have no length on the chart, so it
                    // gets a one-second setup. Run start and end collapse onto the new setup end,
                    // and stock start moves to that point, with stock end the stock time after it.
                    if (resource.RunTime + resource.SetupEffort == TimeSpan.Zero)
                    {
                        resource.SetupEffort = TimeSpan.FromSeconds(1);
                        // Example: setup end 08:00:00 becomes 08:00:01, run start and end both
                        // 08:00:01, and with a stock time of 30 minutes stock end becomes
                        // 08:30:01.
                        resource.SetupEndTime += resource.SetupEffort;
                        resource.RunStartTime = resource.SetupEndTime;
                        resource.RunEndTime = resource.SetupEndTime;
                        resource.StockStartTime = resource.SetupEndTime;
                        resource.StockEndTime = resource.StockStartTime + resource.StockTime;
                    }
                }
            }

            // Orders may be frozen unless U_GLockRT is "N" in any letter case; any other value
            // turns the check on.
            if (!QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_CONFIG", "U_GLockRT").Equals("N", StringComparison.CurrentCultureIgnoreCase))
            {
                foreach (var mor in endlist)
                {
                    // An order is frozen as soon as one of its steps has a status other than
                    // NotStarted or Planned; otherwise Freeze is not changed here.
                    if (mor.Resources.Any((p) => p.Status != GanttTaskStatus.NotStarted && p.Status != GanttTaskStatus.Planned))
                    {
                        mor.Freeze = true;
                    }
                }
            }

            // Copies the collected orders into a new list for the caller.
            return endlist.ToList();
        }
    }
}
