/*
 * Builds Gantt exchange resources (EResource) from resource documents and their resource
 * calendars. GEtResourceExchange converts one already loaded resource, including its info labels
 * and sort settings. GetAllResourcesBackground first reads the resource codes needed for the given
 * document entries. It then walks every work resource row, and for each matching one loads the
 * resource and its calendar and converts them with a reduced set of fields. Each row advances the
 * shared pbManager progress display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using PostSharp.Patterns.Diagnostics;
using ResourceType = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType;

#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    partial class GantDataPreparer
    {
        /// <summary>
        /// Converts a loaded resource document into an EResource, filling the eight info slots as
        /// well. It loads the resource calendar itself by resource code, so rsc must already hold a
        /// record.
        /// </summary>
        static EResource GEtResourceExchange(IResource rsc)
        {
            EResource rsrc = new EResource();
            FillPlanningInformation(rsrc, rsc);
            rsrc.ResourceCode = rsc.U_RscCode;
            rsrc.ResourceName = rsc.U_RscName;
            rsrc.ResourceType = (ResourceType)rsc.U_RscType;
            rsrc.ResourceGroupCode = rsc.U_RscGrpCode;
            rsrc.ResourceGroupName = rsc.DS_RscGrpName;
            // Each label falls back to "Info N" when empty, so every slot has a caption. The
            // matching InfoActive flag below is true only when that slot's value is non-empty.
            rsrc.InfoLabel1 = string.IsNullOrEmpty(rsc.U_LInfo1) ? "Info 1" : rsc.U_LInfo1;
            rsrc.InfoLabel2 = string.IsNullOrEmpty(rsc.U_LInfo2) ? "Info 2" : rsc.U_LInfo2;
            rsrc.InfoLabel3 = string.IsNullOrEmpty(rsc.U_LInfo3) ? "Info 3" : rsc.U_LInfo3;
            rsrc.InfoLabel4 = string.IsNullOrEmpty(rsc.U_LInfo4) ? "Info 4" : rsc.U_LInfo4;
            rsrc.InfoLabel5 = string.IsNullOrEmpty(rsc.U_LInfo5) ? "Info 5" : rsc.U_LInfo5;
            rsrc.InfoLabel6 = string.IsNullOrEmpty(rsc.U_LInfo6) ? "Info 6" : rsc.U_LInfo6;
            rsrc.InfoLabel7 = string.IsNullOrEmpty(rsc.U_LInfo7) ? "Info 7" : rsc.U_LInfo7;
            rsrc.InfoLabel8 = string.IsNullOrEmpty(rsc.U_LInfo8) ? "Info 8" : rsc.U_LInfo8;
            rsrc.InfoActive1 = !string.IsNullOrEmpty(rsc.U_Info1);
            rsrc.InfoActive2 = !string.IsNullOrEmpty(rsc.U_Info2);
            rsrc.InfoActive3 = !string.IsNullOrEmpty(rsc.U_Info3);
            rsrc.InfoActive4 = !string.IsNullOrEmpty(rsc.U_Info4);
            rsrc.InfoActive5 = !string.IsNullOrEmpty(rsc.U_Info5);
            rsrc.InfoActive6 = !string.IsNullOrEmpty(rsc.U_Info6);
            rsrc.InfoActive7 = !string.IsNullOrEmpty(rsc.U_Info7);
            rsrc.InfoActive8 = !string.IsNullOrEmpty(rsc.U_Info8);
            rsrc.Info1 = rsc.U_Info1;
            rsrc.Info2 = rsc.U_Info2;
            rsrc.Info3 = rsc.U_Info3;
            rsrc.Info4 = rsc.U_Info4;
            rsrc.Info5 = rsc.U_Info5;
            rsrc.Info6 = rsc.U_Info6;
            rsrc.Info7 = rsc.U_Info7;
            rsrc.Info8 = rsc.U_Info8;
            rsrc.SortSettings = rsc.U_GSort;
            // The calendar document is created empty and then loaded by resource code.
            // CalendarCode is whatever Code holds after that lookup.
            rsrc.Callendar = new ECallendar();
            IResourceCalendar CallendarResource =
                UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
            CallendarResource.GetByResourceCode(rsc.U_RscCode);
            rsrc.Callendar.CalendarCode = CallendarResource.Code;
            rsrc.Callendar.WorkingHours = new List<ETimeInterval>();
            // Warehouse resources get only the empty WorkingHours list; Exceptions and Holidays
            // are not assigned for them.
            if (rsrc.ResourceType != ResourceType.Warehouse)
            {

                // Only filled working-hours rows become intervals, each keeping the row's Day.
                foreach (var zmiana in
              (from p in CallendarResource.WorkingHours where ((ResourceCalendarWorkingHours)p).IsRowFilled() select p))
                {
                    DateTime FromTime = zmiana.U_FromTime;
                    DateTime ToTime = zmiana.U_ToTime;
                    ETimeInterval NewInterval = new ETimeInterval();
                    NewInterval.Day = zmiana.U_Day;
                    // A shift from 00:00 to 00:00 is read as a whole day. ToTime is set to
                    // midnight of its own date plus 24 hours minus one millisecond, which is
                    // 23:59:59.999 on ToTime's day, so the interval does not collapse to zero
                    // length.
                    if (FromTime.Hour == 0 && FromTime.Minute == 0 &&
                        ToTime.Minute == 0 && ToTime.Hour == 0)
                    {


                        DateTime dt = new DateTime(ToTime.Year, ToTime.Month, ToTime.Day);
                        dt = dt.AddHours(24);
                        ToTime =  dt.AddMilliseconds(-1);


                    }

                    NewInterval.StartDate = FromTime;
                    NewInterval.EndDate = ToTime;
                    rsrc.Callendar.WorkingHours.Add(NewInterval);

                }

                // Each filled exception row gets its start and end from GetDateTime, applied to
                // the row's date with its from and to time, and keeps its remarks.
                rsrc.Callendar.Exceptions =
                 (from p in CallendarResource.WorkingHoursExceptions
                  where ((ResourceCalendarWorkingHoursExceptions)p).IsRowFilled()
                  select new ETimeInterval()
                  {
                      StartDate = GetDateTime(p.U_Date, p.U_FromTime),
                      EndDate = GetDateTime(p.U_Date, p.U_ToTime),
                      Remarks = p.U_Remarks
                  }).ToList();

                // Each filled holiday covers the 24 hours from its date. A row dated at 00:00
                // therefore runs to 00:00 of the next day.
                rsrc.Callendar.Holidays =
              (from p in CallendarResource.Holidays
               where ((ResourceCalendarHolidays)p).IsRowFilled()
               select new ETimeInterval()
               {
                   StartDate = p.U_Date,
                   EndDate = p.U_Date.AddHours(24),
                   Remarks = p.U_Remarks
               }).ToList();

            }
            return rsrc;
        }


        /// <summary>
        /// Returns the resources used by background scheduling of the given docentrys. The count
        /// parameter is used only in the progress text.
        /// </summary>
        [Loggable(AttributeReplace = true)]
        internal static List<EResource> GetAllResourcesBackground(int count,
          IEnumerable<int> docentrys)
        {
            List<EResource> Lista = new List<EResource>();

            // Holds the codes from column 0 of the scheduling query and acts as the filter for the
            // loop below.
            List<string> ResDojrzale = new List<string>();
            using (CTRecordset rsDojrzala = Query.SchedulingQueries.GetResourcesForSchedulingBackground(
           docentrys: docentrys))
            {
                for (var i = 0; i < rsDojrzala.RecordCount; i++)
                {
                    ResDojrzale.Add(rsDojrzala.Fields.Item(0).Value);
                    rsDojrzala.MoveNext();
                }
            }

            // Goes over every work resource: column 0 is the resource document key and column 1
            // its code.
            using (CTRecordset rs = Query.SchedulingQueries.GEtAllWorkResources(""))
            {

                int cnt = rs.RecordCount;

                for (int i = 0; i < cnt; i++)
                {
                    // Progress advances once per row, skipped rows included. The text shows i + 1
                    // against the caller's count, not cnt.
                    pbManager.SetText(
                      Translation.GetTranslatedMessage("DORBEFEN_LoadingResource", i + 1, count));
                    pbManager.NextPosition();
                    string DocEntry = rs.Fields.Item(0).Value;
                    string RscCode = rs.Fields.Item(1).Value;
                    // Skips resources outside the scheduling set. MoveNext must come before
                    // continue, or the remaining iterations would keep reading the same row.
                    if (!ResDojrzale.Contains(RscCode))
                    {
                        rs.MoveNext();

                        continue;
                    }

                    IResource rsc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Resource);
                    rsc.GetByKey(DocEntry);
                    // Does the same conversion as GEtResourceExchange, but sets no info labels,
                    // values, flags or SortSettings.
                    EResource rsrc = new EResource();
                    FillPlanningInformation(rsrc, rsc);
                    rsrc.ResourceCode = rsc.U_RscCode;
                    rsrc.ResourceName = rsc.U_RscName;
                    rsrc.ResourceType = (ResourceType)rsc.U_RscType;
                    rsrc.ResourceGroupCode = rsc.U_RscGrpCode;
                    rsrc.ResourceGroupName = rsc.DS_RscGrpName;
                    rsrc.Callendar = new ECallendar();
                    IResourceCalendar CallendarResource =
                      UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceCalendar);
                    CallendarResource.GetByResourceCode(rsc.U_RscCode);
                    rsrc.Callendar.CalendarCode = CallendarResource.Code;
                    rsrc.Callendar.WorkingHours = new List<ETimeInterval>();
                    // Lista.Add sits inside this block, so warehouse resources are loaded but not
                    // returned.
                    if (rsrc.ResourceType != ResourceType.Warehouse)
                    {

                        foreach (var zmiana in
                      (from p in CallendarResource.WorkingHours
                       where ((ResourceCalendarWorkingHours)p).IsRowFilled()
                       select p))
                        {
                            DateTime FromTime = zmiana.U_FromTime;
                            DateTime ToTime = zmiana.U_ToTime;
                            ETimeInterval NewInterval = new ETimeInterval();
                            NewInterval.Day = zmiana.U_Day;
                            // Applies the same rule as above: a 00:00 to 00:00 shift ends at
                            // 23:59:59.999 on ToTime's day.
                            if (FromTime.Hour == 0 && FromTime.Minute == 0 &&
                                ToTime.Minute == 0 && ToTime.Hour == 0)
                            {


                                DateTime dt = new DateTime(ToTime.Year, ToTime.Month, ToTime.Day);
                                dt = dt.AddHours(24);
                                ToTime =  dt.AddMilliseconds(-1);


                            }

                            NewInterval.StartDate = FromTime;
                            NewInterval.EndDate = ToTime;
                            rsrc.Callendar.WorkingHours.Add(NewInterval);

                        }

                        rsrc.Callendar.Exceptions =
                          (from p in CallendarResource.WorkingHoursExceptions
                           where ((ResourceCalendarWorkingHoursExceptions)p).IsRowFilled()
                           select new ETimeInterval()
                           {
                               // Builds exception bounds with GetDateTime from the row's date and
                               // its from and to time.
                               StartDate = GetDateTime(p.U_Date, p.U_FromTime),
                               EndDate = GetDateTime(p.U_Date, p.U_ToTime),
                               Remarks = p.U_Remarks
                           }).ToList();

                        rsrc.Callendar.Holidays =
                          (from p in CallendarResource.Holidays
                           where ((ResourceCalendarHolidays)p).IsRowFilled()
                           select new ETimeInterval()
                           {
                               // Each holiday spans 24 hours from its date.
                               StartDate = p.U_Date,
                               EndDate = p.U_Date.AddHours(24),
                               Remarks = p.U_Remarks
                           }).ToList();

                        Lista.Add(rsrc);
                    }

                    // Advances for every row that passed the filter, including warehouses that
                    // were not added.
                    rs.MoveNext();
                }


            }


            // Returns the list in recordset order. It is empty when no work resource code matches
            // the scheduling set.
            return Lista;
        }


    }
}
