using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.Calendars;
using CylaLia.ProcessForce.API.Documents.Calendars.ResourceCalendar;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    [UDOObject(ObjectTypes.OperationTimeRecording, ObjectTypes.OT_OperationTimeRecording, ObjectTypes.OperationTimeRecordingObject, ObjectTypes.eOperationTimeRecording, ObjectTypes.fms_OperationTimeRecording, ObjectTypes.DORBEFEN_TReq_LinesModel, ObjectTypes.DORBEFEN_OperTimeRec, ObjectTypes.otOperationTimeRecording)]
    public partial class OperationTimeRecording : UDOBean, IOperationTimeRecording
    {
        private readonly OperationTimeRecordingLines lines;
        private readonly OperationTimeRecordingEmployeeTimeRecords employeeTimeRecords;
        private readonly OperationTimeRecordingReasons reasons;

        public OperationTimeRecording(string token) : base(token)
        {
            lines = RegisterChild(new OperationTimeRecordingLines(this), "Lines");
            employeeTimeRecords = RegisterChild(new OperationTimeRecordingEmployeeTimeRecords(this), "EmployeeTimeRecords");
            reasons = RegisterChild(new OperationTimeRecordingReasons(this), "Reasons");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OperTimeRec"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OOTR"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DocDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Closed { get { return Get<string>(); } set { Set(value); } }

        public IOperationTimeRecordingLines Lines
        {
            get { return lines; }
        }

        public IOperationTimeRecordingEmployeeTimeRecords EmployeeTimeRecords
        {
            get { return employeeTimeRecords; }
        }

        public IOperationTimeRecordingReasons Reasons
        {
            get { return reasons; }
        }
    }

    public partial class OperationTimeRecordingLines : ChildBeans<IOperationTimeRecordingLines>, IOperationTimeRecordingLines
    {
        public OperationTimeRecordingLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTR1"; }
        }

        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseDocNum { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_RelatedType { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public RecordingTimeType U_TimeType { get { return Get<RecordingTimeType>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_EndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public TimeSpan U_WorkingHours { get { return PlantMaintenance.Common.DurationField.Get(FieldDictionary); } set { PlantMaintenance.Common.DurationField.Set(FieldDictionary, value); } }
        public TimeSpan U_Effort { get { return PlantMaintenance.Common.DurationField.Get(FieldDictionary); } set { PlantMaintenance.Common.DurationField.Set(FieldDictionary, value); } }
        public int U_NrOfResources { get { return Get<int>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_AcctCode { get { return Get<string>(); } set { Set(value); } }
        public double U_FixedCost { get { return Get<double>(); } set { Set(value); } }
        public double U_VariableCost { get { return Get<double>(); } set { Set(value); } }
        public double U_ReceiptedQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }
        public double U_NetQty { get { return Get<double>(); } set { Set(value); } }
        public string U_Closed { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class OperationTimeRecordingEmployeeTimeRecords : ChildBeans<IOperationTimeRecordingEmployeeTimeRecords>, IOperationTimeRecordingEmployeeTimeRecords
    {
        public OperationTimeRecordingEmployeeTimeRecords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTR2"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public int U_EmplID { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DateFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_TimeFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_DateTo { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_TimeTo { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_TeamCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class OperationTimeRecordingReasons : ChildBeans<IOperationTimeRecordingReasons>, IOperationTimeRecordingReasons
    {
        public OperationTimeRecordingReasons(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_OTR3"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public string U_ReasonType { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        int IOperationTimeRecordingReasons.U_LineNum { get { return Get<int>("LineId"); } set { Set(value, "LineId"); } }
    }
}

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    public partial class OperationTimeRecordingLines
    {
        private string operationStatus;

        /// <summary>The status of the line's manufacturing order operation as the screen shows it (held, not a field of the line's table).</summary>
        public string OperationStatus
        {
            get { return _operationstatus; }
            set { _operationstatus = value; }
        }

        /// <summary>The same, read and set on the current line.</summary>
        public string _operationstatus
        {
            get { return CurrentPos >= Count ? null : ((OperationTimeRecordingLines)Childs[CurrentPos]).operationStatus; }
            set
            {
                if (CurrentPos >= Count)
                {
                    Add();
                }
                ((OperationTimeRecordingLines)Childs[CurrentPos]).operationStatus = value;
            }
        }
    }

    /// <summary>Copies between time recordings.</summary>
    public static partial class OperationTimeRecordingHelper
    {
        /// <summary>
        /// Writes into the target's last line, one after another, the employee time records of the source's line
        /// lineNum (U_BaseLine), each followed by a new line: the target ends with the empty line the employee
        /// time screen takes new entries in (its opener clears that current line's dates).
        /// </summary>
        public static void CopyEmplyeeTimeRecording(IOperationTimeRecording source, IOperationTimeRecording target, int lineNum)
        {
            foreach (IOperationTimeRecordingEmployeeTimeRecords record in source.EmployeeTimeRecords.Where(p => p.U_BaseLine == lineNum).ToList())
            {
                target.EmployeeTimeRecords.SetCurrentLine(target.EmployeeTimeRecords.Count - 1);
                target.EmployeeTimeRecords.U_BaseLine = record.U_BaseLine;
                target.EmployeeTimeRecords.U_EmplID = record.U_EmplID;
                target.EmployeeTimeRecords.U_DateFrom = record.U_DateFrom;
                target.EmployeeTimeRecords.U_TimeFrom = record.U_TimeFrom;
                target.EmployeeTimeRecords.U_DateTo = record.U_DateTo;
                target.EmployeeTimeRecords.U_TimeTo = record.U_TimeTo;
                target.EmployeeTimeRecords.U_TeamCode = record.U_TeamCode;
                target.EmployeeTimeRecords.Add();
            }
        }
    }
}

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

// Members of the operation time recording that the time recording screen's item handler
// (004 OperationTimeRecordingsEventHandler.ClickValidateAfter and .CustomSelectors) calls and that no copy of the object declares.
namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecording
{
    public partial interface IOperationTimeRecordingLines
    {
        /// <summary>Whether a changed duration may not change the line's quantities (the screen's "blcRcUDS" flag).</summary>
        bool IsBlockRecalculateQty { get; set; }
    }

    public partial class OperationTimeRecordingLines
    {
        /// <summary>Held for the current recalculation only (not a field of the line's table); the
        /// duration calculations here change no quantity.</summary>
        // A judgement: no file tells which quantities a changed duration recalculates, so none is, and nothing reads the flag.
        public bool IsBlockRecalculateQty { get; set; }

        /// <summary>The line closes its task (Y/N, the screen's close task column).</summary>
        public string U_CloseTask { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// The close task flag just set on the current line is the task's: every line of the recording
        /// that books the same task (the same order and order resource line) gets it too.
        /// A judgement: no file says more of this check than its name and its caller (the close task click).
        /// </summary>
        public void CheckClosed()
        {
            var current = (OperationTimeRecordingLines)Childs[CurrentPos];
            foreach (OperationTimeRecordingLines line in Childs.Cast<OperationTimeRecordingLines>()
                .Where(l => l != current && l.U_BaseEntry == current.U_BaseEntry && l.U_BaseLineNum == current.U_BaseLineNum))
            {
                line.U_CloseTask = current.U_CloseTask;
            }
        }
    }

    public partial class OperationTimeRecording
    {
        /// <summary>The journal entry's reference 2 (11 characters).</summary>
        public string U_Ref2 { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// The journal references follow the lines: reference 2 is the number of the manufacturing order
        /// the lines book. A judgement: with lines of several orders, the first line's order (the field
        /// holds one number).
        /// </summary>
        public void UpdateJournalReferences()
        {
            var first = Lines.FirstOrDefault(l => !string.IsNullOrEmpty(l.U_BaseDocNum));
            U_Ref2 = first == null ? string.Empty : first.U_BaseDocNum;
        }
    }
}
