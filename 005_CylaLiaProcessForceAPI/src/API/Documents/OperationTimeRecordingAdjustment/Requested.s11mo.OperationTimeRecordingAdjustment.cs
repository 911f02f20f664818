using System;
using System.Linq;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        DateTime U_StartDate { get; set; }
        /// <summary>A time of day (its date part is not used).</summary>
        DateTime U_StartTime { get; set; }
        DateTime U_EndDate { get; set; }
        /// <summary>A time of day (its date part is not used).</summary>
        DateTime U_EndTime { get; set; }
        /// <summary>Stored as whole seconds.</summary>
        TimeSpan U_WorkingHours { get; set; }
    }

    public partial class OperationTimeRecordingAdjustmentLines
    {
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public TimeSpan U_WorkingHours { get { return PlantMaintenance.Common.DurationField.Get(FieldDictionary); } set { PlantMaintenance.Common.DurationField.Set(FieldDictionary, value); } }
    }

    public partial interface IOperationTimeRecordingAdjustmentEmployeeTimeRecords
    {
        /// <summary>When the employee started: the date from with the time from (DateTime.MinValue when no date is entered).</summary>
        DateTime WorkStart { get; }
        /// <summary>When the employee ended: the date to with the time to (DateTime.MinValue when no date is entered).</summary>
        DateTime WorkEnd { get; }
    }

    public partial class OperationTimeRecordingAdjustmentEmployeeTimeRecords
    {
        public DateTime WorkStart
        {
            get { return OperationTimeRecording.OperationTimeRecordingEmployeeTimeRecords.Moment(U_DateFrom, U_TimeFrom); }
        }

        public DateTime WorkEnd
        {
            get { return OperationTimeRecording.OperationTimeRecordingEmployeeTimeRecords.Moment(U_DateTo, U_TimeTo); }
        }
    }

    public static partial class OperationTimeRecordingAdjustmentHelper
    {
        /// <summary>The employees' working time: the sum of each employee row's end less its start (rows with an employee and both moments entered).</summary>
        public static TimeSpan CalcTotalWorkTime(IOperationTimeRecordingAdjustment adjustment)
        {
            return adjustment.EmployeeTimeRecords
                .Where(p => p.U_EmplID > 0 && p.WorkStart != DateTime.MinValue && p.WorkEnd != DateTime.MinValue)
                .Aggregate(TimeSpan.Zero, (sum, p) => sum + (p.WorkEnd - p.WorkStart));
        }
    }
}
