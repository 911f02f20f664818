using System;
using System.Linq;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    public partial interface IOperationTimeRecordingEmployeeTimeRecords
    {
        /// <summary>When the employee started: the date from with the time from (DateTime.MinValue when no date is entered).</summary>
        DateTime WorkStart { get; }
        /// <summary>When the employee ended: the date to with the time to (DateTime.MinValue when no date is entered).</summary>
        DateTime WorkEnd { get; }
    }

    public partial class OperationTimeRecordingEmployeeTimeRecords
    {
        public DateTime WorkStart
        {
            get { return Moment(U_DateFrom, U_TimeFrom); }
        }

        public DateTime WorkEnd
        {
            get { return Moment(U_DateTo, U_TimeTo); }
        }

        /// <summary>A date with a time of day (the adjustment's employee rows use it too).</summary>
        internal static DateTime Moment(DateTime date, DateTime time)
        {
            // An empty date field reads as 1899-12-30 (or nothing at all).
            return date <= new DateTime(1899, 12, 30) ? DateTime.MinValue : date.Date + time.TimeOfDay;
        }
    }

    public static partial class OperationTimeRecordingHelper
    {
        /// <summary>The employees' working time: the sum of each employee row's end less its start (rows with an employee and both moments entered).</summary>
        public static TimeSpan CalcTotalWorkTime(IOperationTimeRecording recording)
        {
            return recording.EmployeeTimeRecords
                .Where(p => p.U_EmplID > 0 && p.WorkStart != DateTime.MinValue && p.WorkEnd != DateTime.MinValue)
                .Aggregate(TimeSpan.Zero, (sum, p) => sum + (p.WorkEnd - p.WorkStart));
        }
    }
}
