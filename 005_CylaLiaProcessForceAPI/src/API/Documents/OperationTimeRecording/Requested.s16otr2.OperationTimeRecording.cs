using System;
using CylaLia.ProcessForce.API.Documents.Calendars;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    public partial interface IOperationTimeRecordingLines
    {
        /// <summary>Sets the working hours to the time from the start (date and time) to the end.</summary>
        void CalculateDuration();
        /// <summary>Sets the working hours to the resource calendar's working time between the start and the end.</summary>
        void CalculateDurationBaseOnResourceCalendar();
    }

    public partial class OperationTimeRecordingLines
    {
        public void CalculateDuration()
        {
            U_WorkingHours = LineDuration.Plain(U_StartDate, U_StartTime, U_EndDate, U_EndTime);
        }

        public void CalculateDurationBaseOnResourceCalendar()
        {
            U_WorkingHours = LineDuration.OnResourceCalendar(MasterBean.Token, U_RscCode, U_StartDate, U_StartTime, U_EndDate, U_EndTime);
        }
    }

    /// <summary>The duration of a time recording line (the adjustment's lines use it too).</summary>
    internal static class LineDuration
    {
        /// <summary>End less start; zero while either date is not entered.</summary>
        internal static TimeSpan Plain(DateTime startDate, DateTime startTime, DateTime endDate, DateTime endTime)
        {
            DateTime start = OperationTimeRecordingEmployeeTimeRecords.Moment(startDate, startTime);
            DateTime end = OperationTimeRecordingEmployeeTimeRecords.Moment(endDate, endTime);
            return start == DateTime.MinValue || end == DateTime.MinValue ? TimeSpan.Zero : end - start;
        }

        /// <summary>
        /// The part of start..end that lies in the resource's working hours: per day none on a holiday, else
        /// the day's working hours exceptions if it has any, else its weekday's working hours.
        /// </summary>
        internal static TimeSpan OnResourceCalendar(string token, string resourceCode, DateTime startDate, DateTime startTime, DateTime endDate, DateTime endTime)
        {
            DateTime start = OperationTimeRecordingEmployeeTimeRecords.Moment(startDate, startTime);
            DateTime end = OperationTimeRecordingEmployeeTimeRecords.Moment(endDate, endTime);
            if (start == DateTime.MinValue || end == DateTime.MinValue)
            {
                return TimeSpan.Zero;
            }
            CalendarDateConfiguration calendar = new ResourceCalendarDateConfiguration(token, resourceCode);
            TimeSpan total = TimeSpan.Zero;
            for (DateTime day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                if (calendar.Holidays.Contains(day))
                {
                    continue;
                }
                var ranges = calendar.Exceptions.ContainsKey(day) ? calendar.Exceptions[day]
                    : calendar.WorkingDays.ContainsKey(day.DayOfWeek) ? calendar.WorkingDays[day.DayOfWeek] : null;
                if (ranges == null)
                {
                    continue;
                }
                foreach (TimeRange range in ranges)
                {
                    DateTime from = day + range.StartTime > start ? day + range.StartTime : start;
                    DateTime to = day + range.EndTime < end ? day + range.EndTime : end;
                    if (to > from)
                    {
                        total += to - from;
                    }
                }
            }
            return total;
        }
    }
}
