/*
 * Nested types for the load report: enums that pick how load is grouped and over which period, a
 * helper that turns three-letter day strings into DayOfWeek values, and ResourceLoad. ResourceLoad
 * holds one resource's identity, its reserved run and setup intervals, and per-date values. It
 * loads its own resource calendar when it is constructed.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.API.Queries.Scheduling;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public partial class LoadReportModel
    {
        /// <summary>
        /// ByResource and ByGroup have distinct values, and Resource is an alias that compares
        /// equal to ByResource.
        /// </summary>
        public enum RscLoadAggregation
        {
            ByResource = 0,
            ByGroup = 1,
            // The load report grid's spelling.
            Resource = ByResource
        }

        public enum RscLoadPeriod
        {
            Days = 0,
            Weeks = 1,
            Months = 2
        }

        public partial class ResourceCalendarLinq
        {
            /// <summary>
            /// Matching is exact and case-sensitive, so "WED" gives Wednesday but "wed" or
            /// "Wednesday" reach the default branch.
            /// </summary>
            public DayOfWeek CastDayStringToDayOfWeekEnum(string day)
            {
                DayOfWeek dayOfWeekEnum;
                switch (day)
                {
                    case "MON":
                        dayOfWeekEnum = DayOfWeek.Monday;
                        break;
                    case "TUE":
                        dayOfWeekEnum = DayOfWeek.Tuesday;
                        break;
                    case "WED":
                        dayOfWeekEnum = DayOfWeek.Wednesday;
                        break;
                    case "THU":
                        dayOfWeekEnum = DayOfWeek.Thursday;
                        break;
                    case "FRI":
                        dayOfWeekEnum = DayOfWeek.Friday;
                        break;
                    case "SAT":
                        dayOfWeekEnum = DayOfWeek.Saturday;
                        break;
                    case "SUN":
                        dayOfWeekEnum = DayOfWeek.Sunday;
                        break;
                    default:
                        // Every unmatched input, including null, throws here rather than returning
                        // a fallback day.
                        throw new Exception("Resources Load Report calculating error - casting day string from database to enum.");
                }
                return dayOfWeekEnum;
            }
        }

        public class ResourceLoad
        {
            public ResourceCalendarLinq Calendar { get; set; }
            public string ResourceCode { get; set; }
            public string ResourceName { get; set; }
            public string ResourceGroup { get; set; }
            public string ResourceGroupName { get; set; }
            public ResourceType ResourceType { get; set; }
            /// <summary>
            /// Both interval lists start empty in the constructor and are filled elsewhere.
            /// </summary>
            public List<TimeIntervalRate> ReservedRunTimes { get; set; }
            public List<TimeIntervalRate> ReservedSetupTimes { get; set; }
            /// <summary>
            /// Keyed by date, so a second value for the same DateTime replaces the first only if
            /// added by indexer; Add would throw.
            /// </summary>
            public Dictionary<DateTime, Avalibility> ValuesFromDb { get; set; }
            public bool IsGroupLabel { get; set; }

            /// <summary>
            /// Every construction, even one using the empty default code, creates a resource
            /// calendar document and runs a lookup by that code.
            /// </summary>
            public ResourceLoad(string code = "", string name = "", string group = "", string groupName = "", ResourceType type = ResourceType.Labor, bool isGroupLabel = false)
            {
                ResourceCode = code;
                ResourceName = name;
                ResourceGroup = group;
                ResourceGroupName = groupName;
                ResourceType = type;
                ReservedRunTimes = new List<TimeIntervalRate>();
                ReservedSetupTimes = new List<TimeIntervalRate>();
                ValuesFromDb = new Dictionary<DateTime, Avalibility>();
                IResourceCalendar rscCalendar = UdoFactoryClass.CreateDocument("", ObjectTypes.ResourceCalendar);
                // The lookup runs before the document is wrapped, so ResourceCalendarLinq receives
                // the document after GetByResourceCode has been called on it.
                rscCalendar.GetByResourceCode(code);
                Calendar = new ResourceCalendarLinq(rscCalendar);
                IsGroupLabel = isGroupLabel;
            }
        }
    }
}
