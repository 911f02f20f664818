/*
 * Holds an operation time recording adjustment in UDO storage and fills it from earlier documents.
 * The header bean creates and registers its three child collections in its constructor, and each
 * collection works on the fields of its current row and enumerates its rows. Employee rows turn
 * their date and time fields into moments with the recording's Moment, and line durations come
 * from the recording's LineDuration, so both documents measure time alike. The two Create methods
 * load a recording or another adjustment by key and throw if the load fails. They copy each filled
 * source line into this adjustment's last line, adding a line first whenever the current one is
 * already filled.
 */
using System.Linq;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    [UDOObject(ObjectTypes.OperationTimeRecordingAdjustment, ObjectTypes.OperTRecAdj, ObjectTypes.OT_OperationTimeRecordingAdjustment, ObjectTypes.oPF_OperationTimeRecordingAdjustment, ObjectTypes.OperationTimeRecordingsAdjustment, ObjectTypes.DORBEFEN_OTRTA, ObjectTypes.DORBEFEN_OTRAdjust, ObjectTypes.DORBEFEN_OperTRecAdj, ObjectTypes.trORTDocument)]
    public partial class OperationTimeRecordingAdjustment : UDOBean, IOperationTimeRecordingAdjustment
    {
        /// <summary>
        /// The child collections are created once in the constructor and live as long as the
        /// header; the public properties hand them out only through their interfaces.
        /// </summary>
        private readonly OperationTimeRecordingAdjustmentLines lines;
        private readonly OperationTimeRecordingAdjustmentReasons reasons;
        private readonly OperationTimeRecordingAdjustmentEmployeeTimeRecords employeeTimeRecords;

        /// <summary>
        /// Every child is registered here, so Lines, Reasons and EmployeeTimeRecords are usable as
        /// soon as the header exists, before any document is loaded.
        /// </summary>
        public OperationTimeRecordingAdjustment(string token) : base(token)
        {
            lines = RegisterChild(new OperationTimeRecordingAdjustmentLines(this));
            reasons = RegisterChild(new OperationTimeRecordingAdjustmentReasons(this));
            employeeTimeRecords = RegisterChild(new OperationTimeRecordingAdjustmentEmployeeTimeRecords(this));
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_OperTRecAdj"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OATR"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// Series and U_DocDate exist only on the class and not on
        /// IOperationTimeRecordingAdjustment, so code that holds the interface cannot read or set
        /// them.
        /// </summary>
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DocDate { get { return Get<DateTime>(); } set { Set(value); } }
        public IOperationTimeRecordingAdjustmentLines Lines { get { return lines; } }
        public IOperationTimeRecordingAdjustmentReasons Reasons { get { return reasons; } }
        public IOperationTimeRecordingAdjustmentEmployeeTimeRecords EmployeeTimeRecords { get { return employeeTimeRecords; } }
    }

    public partial class OperationTimeRecordingAdjustmentLines : ChildBeans<IOperationTimeRecordingAdjustmentLines>, IOperationTimeRecordingAdjustmentLines
    {
        /// <summary>
        /// The master bean passed here is the one whose Token the duration and order status members
        /// use for their database work.
        /// </summary>
        public OperationTimeRecordingAdjustmentLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ATR1"; }
        }

        /// <summary>
        /// The resource whose calendar CalculateDurationBaseOnResourceCalendar reads; both Create
        /// methods copy it from the source line.
        /// </summary>
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
    }

    public class OperationTimeRecordingAdjustmentReasons : ChildBeans<IOperationTimeRecordingAdjustmentReasons>, IOperationTimeRecordingAdjustmentReasons
    {
        public OperationTimeRecordingAdjustmentReasons(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ATR3"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public string U_ReasonType { get { return Get<string>(); } set { Set(value); } }
        public string U_ReasonCode { get { return Get<string>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }

    public partial class OperationTimeRecordingAdjustmentEmployeeTimeRecords : ChildBeans<IOperationTimeRecordingAdjustmentEmployeeTimeRecords>, IOperationTimeRecordingAdjustmentEmployeeTimeRecords
    {
        public OperationTimeRecordingAdjustmentEmployeeTimeRecords(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ATR2"; }
        }

        /// <summary>
        /// The source line number that CopyEmplyeeTimeRecording compares with its lineNum argument;
        /// it is copied unchanged, so copied rows keep the source line's number.
        /// </summary>
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        /// <summary>
        /// CalcTotalWorkTime ignores rows whose employee ID is 0 or below.
        /// </summary>
        public int U_EmplID { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DateFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_TimeFrom { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_DateTo { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_TimeTo { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_TeamCode { get { return Get<string>(); } set { Set(value); } }
    }

    /// <summary>Copies between time recording adjustments.</summary>
    public static partial class OperationTimeRecordingAdjustmentHelper
    {
        /// <summary>
        /// Writes into the target's last line, one after another, the employee time records of the source's line
        /// lineNum (U_BaseLine), each followed by a new line: the target ends with the empty line the employee
        /// time screen takes new entries in (its opener clears that current line's dates).
        /// </summary>
        public static void CopyEmplyeeTimeRecording(IOperationTimeRecordingAdjustment source, IOperationTimeRecordingAdjustment target, int lineNum)
        {
            // ToList fixes the matching rows before any target row is written or added, so the
            // loop never enumerates rows it appends itself.
            foreach (IOperationTimeRecordingAdjustmentEmployeeTimeRecords record in source.EmployeeTimeRecords.Where(p => p.U_BaseLine == lineNum).ToList())
            {
                // The target must already hold at least one row: each record is written into its
                // last row, the empty entry row.
                target.EmployeeTimeRecords.SetCurrentLine(target.EmployeeTimeRecords.Count - 1);
                target.EmployeeTimeRecords.U_BaseLine = record.U_BaseLine;
                target.EmployeeTimeRecords.U_EmplID = record.U_EmplID;
                target.EmployeeTimeRecords.U_DateFrom = record.U_DateFrom;
                target.EmployeeTimeRecords.U_TimeFrom = record.U_TimeFrom;
                target.EmployeeTimeRecords.U_DateTo = record.U_DateTo;
                target.EmployeeTimeRecords.U_TimeTo = record.U_TimeTo;
                target.EmployeeTimeRecords.U_TeamCode = record.U_TeamCode;
                // Add appends a fresh row after each copy, so the next record, and afterwards the
                // screen, finds an empty last row; with no matching records the target is left
                // untouched.
                target.EmployeeTimeRecords.Add();
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        /// <summary>
        /// Only its date part is used: Moment drops the time, and a date at or before the
        /// empty-field date that Moment checks makes the start count as not entered.
        /// </summary>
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
        /// <summary>
        /// Read and written through DurationField on the field dictionary instead of Get and Set,
        /// the same accessor the recording line's working hours use.
        /// </summary>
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
            // Reuses the recording's Moment: the day of U_DateFrom plus the time of day of
            // U_TimeFrom, so day D with 08:30 gives D at 08:30, and DateTime.MinValue when the
            // date is not entered.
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
            // A row counts only if its employee is above 0 and both moments are entered; for
            // example, rows 08:00–12:00 and 13:00–15:30 give 6:30, and a row whose end precedes
            // its start adds a negative span.
            return adjustment.EmployeeTimeRecords
                .Where(p => p.U_EmplID > 0 && p.WorkStart != DateTime.MinValue && p.WorkEnd != DateTime.MinValue)
                .Aggregate(TimeSpan.Zero, (sum, p) => sum + (p.WorkEnd - p.WorkStart));
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        /// <summary>Sets the working hours to the time from the start (date and time) to the end.</summary>
        void CalculateDuration();
        /// <summary>Sets the working hours to the resource calendar's working time between the start and the end.</summary>
        void CalculateDurationBaseOnResourceCalendar();
    }

    public partial class OperationTimeRecordingAdjustmentLines
    {
        public void CalculateDuration()
        {
            // Plain joins each date with its time through Moment and returns zero while either
            // date is not entered; for example, a start on day D at 22:00 and an end on D+1 at
            // 06:00 give 8 hours.
            U_WorkingHours = LineDuration.Plain(U_StartDate, U_StartTime, U_EndDate, U_EndTime);
        }

        public void CalculateDurationBaseOnResourceCalendar()
        {
            // The master's token and U_RscCode pick the resource calendar. Each day from start to
            // end is skipped if it is a holiday; otherwise its exception ranges, or else its
            // weekday ranges, are clipped to start..end and summed, so 10:00–18:00 against
            // 08:00–16:00 gives 6 hours.
            U_WorkingHours = LineDuration.OnResourceCalendar(MasterBean.Token, U_RscCode, U_StartDate, U_StartTime, U_EndDate, U_EndTime);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        /// <summary>
        /// The entry of the document the line was copied from: a recording for
        /// CreateAdjustmentFromOperationTimeRecordings, an earlier adjustment for
        /// CreateAdjustmentFromOperationTimeRecordingsAdjustment.
        /// </summary>
        int U_BaseEntry { get; set; }
        /// <summary>
        /// An int filled from the source header's DocNum, while U_MORDocNum is a string filled from
        /// the recording line's string U_BaseDocNum.
        /// </summary>
        int U_BaseDocNum { get; set; }
        int U_BaseLineNum { get; set; }
        int U_MORDocEntry { get; set; }
        string U_MORDocNum { get; set; }
        int U_MORLineNum { get; set; }
        string U_OprCode { get; set; }
        RecordingTimeType U_TimeType { get; set; }
        int U_NrOfResources { get; set; }
    }

    public partial class OperationTimeRecordingAdjustmentLines
    {
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseDocNum { get { return Get<int>(); } set { Set(value); } }
        public int U_BaseLineNum { get { return Get<int>(); } set { Set(value); } }
        public int U_MORDocEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_MORDocNum { get { return Get<string>(); } set { Set(value); } }
        public int U_MORLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public RecordingTimeType U_TimeType { get { return Get<RecordingTimeType>(); } set { Set(value); } }
        public int U_NrOfResources { get { return Get<int>(); } set { Set(value); } }
    }

    public partial class OperationTimeRecordingAdjustment
    {
        /// <summary>
        /// Adds after the lines it has one line for each filled line of the operation time recording docEntry: the
        /// recording and its line as the base (entry, number, line number), the line's manufacturing order operation
        /// (its base entry, number and line), operation, resource, time type, start, end, working hours and resources,
        /// to be adjusted by the user.
        /// </summary>
        public void CreateAdjustmentFromOperationTimeRecordings(int docEntry)
        {
            // The recording comes from the factory by object type and is used only through
            // IOperationTimeRecording, so whichever class the factory maps to that type is the one
            // read.
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(Token, ObjectTypes.OperationTimeRecording);
            // A GetByKey result other than 0 aborts with the recording's error text before any
            // line is added, so a failed load leaves this adjustment unchanged.
            if (recording.GetByKey(docEntry) != 0)
            {
                throw new InvalidOperationException(recording.ErrorDescription);
            }
            foreach (IOperationTimeRecordingLines line in recording.Lines)
            {
                // Source lines for which IsRowFilled is false are skipped and produce no
                // adjustment line.
                if (!((ChildBeans)line).IsRowFilled())
                {
                    continue;
                }
                // A line is added only when the current line already holds data, so an unfilled
                // line already present is filled rather than left blank before the copies; with no
                // lines at all, IsRowFilled is not asked.
                if (Lines.Count > 0 && ((ChildBeans)Lines).IsRowFilled())
                {
                    Lines.Add();
                }
                Lines.SetCurrentLine(Math.Max(0, Lines.Count - 1));
                // The source recording and its line become the base: the recording's DocEntry and
                // DocNum with the line's U_LineNum.
                Lines.U_BaseEntry = recording.DocEntry;
                Lines.U_BaseDocNum = recording.DocNum;
                Lines.U_BaseLineNum = line.U_LineNum;
                // The recording line's own base (entry, number, line) becomes the manufacturing
                // order reference that ManOrderStatus reads.
                Lines.U_MORDocEntry = line.U_BaseEntry;
                Lines.U_MORDocNum = line.U_BaseDocNum;
                Lines.U_MORLineNum = line.U_BaseLineNum;
                Lines.U_OprCode = line.U_OprCode;
                Lines.U_RscCode = line.U_RscCode;
                Lines.U_TimeType = line.U_TimeType;
                // Start, end and hours are copied as stored, not recomputed; calling
                // CalculateDuration later would replace the hours with end less start.
                Lines.U_StartDate = line.U_StartDate;
                Lines.U_StartTime = line.U_StartTime;
                Lines.U_EndDate = line.U_EndDate;
                Lines.U_EndTime = line.U_EndTime;
                Lines.U_WorkingHours = line.U_WorkingHours;
                Lines.U_NrOfResources = line.U_NrOfResources;
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        /// <summary>
        /// Neither Create method sets these quantity, account, project and distribution fields.
        /// </summary>
        double U_NetQty { get; set; }
        double U_ReceiptedQty { get; set; }
        string U_AcctCode { get; set; }
        string U_Project { get; set; }
        string U_OcrCode { get; set; }
        string U_OcrCode2 { get; set; }
        string U_OcrCode3 { get; set; }
        string U_OcrCode4 { get; set; }
        string U_OcrCode5 { get; set; }
    }

    public partial class OperationTimeRecordingAdjustmentLines
    {
        public double U_NetQty { get { return Get<double>(); } set { Set(value); } }
        public double U_ReceiptedQty { get { return Get<double>(); } set { Set(value); } }
        public string U_AcctCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Project { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode2 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode3 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode4 { get { return Get<string>(); } set { Set(value); } }
        public string U_OcrCode5 { get { return Get<string>(); } set { Set(value); } }

        /// <summary>
        /// The status of the line's manufacturing order (U_MORDocEntry) by its translated name, as the screen
        /// compares it with DORBEFEN_MORC_STATUS_FI; empty when the line has no order.
        /// </summary>
        public string ManOrderStatus
        {
            get
            {
                // Each read runs a query for U_Status of the @DORBEFEN_OMOR row whose DocEntry is
                // U_MORDocEntry, and nothing is cached; a zero entry runs no query.
                string status = U_MORDocEntry == 0 ? null
                    : QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_OMOR", "U_Status", "DocEntry", U_MORDocEntry);
                // A null or empty status gives an empty string; otherwise the trimmed status
                // completes the translation key, so a stored "S  " gives DORBEFEN_MORC_STATUS_S.
                return string.IsNullOrEmpty(status) ? string.Empty : Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_" + status.Trim());
            }
        }
    }

    public partial class OperationTimeRecordingAdjustment
    {
        /// <summary>
        /// Adds after the lines it has one line for each filled line of the adjustment docEntry: that adjustment and its
        /// line as the base (entry, number, line number), the line's manufacturing order operation, operation, resource,
        /// time type, start, end, working hours and resources, to be adjusted again by the user.
        /// </summary>
        public void CreateAdjustmentFromOperationTimeRecordingsAdjustment(int docEntry)
        {
            // Unlike the recording, the source adjustment is built directly with this header's
            // token rather than through the factory.
            var adjustment = new OperationTimeRecordingAdjustment(Token);
            if (adjustment.GetByKey(docEntry) != 0)
            {
                throw new InvalidOperationException(adjustment.ErrorDescription);
            }
            foreach (IOperationTimeRecordingAdjustmentLines line in adjustment.Lines)
            {
                if (!((ChildBeans)line).IsRowFilled())
                {
                    continue;
                }
                // The same rule as for recordings applies: a line is added only when the current
                // line is filled, and then the values go into the last line.
                if (Lines.Count > 0 && ((ChildBeans)Lines).IsRowFilled())
                {
                    Lines.Add();
                }
                Lines.SetCurrentLine(Math.Max(0, Lines.Count - 1));
                // The earlier adjustment and its line become the base, replacing whatever base
                // that adjustment had.
                Lines.U_BaseEntry = adjustment.DocEntry;
                Lines.U_BaseDocNum = adjustment.DocNum;
                Lines.U_BaseLineNum = line.U_LineNum;
                // The order reference is passed on unchanged, so a chain of adjustments keeps
                // pointing at the same manufacturing order line.
                Lines.U_MORDocEntry = line.U_MORDocEntry;
                Lines.U_MORDocNum = line.U_MORDocNum;
                Lines.U_MORLineNum = line.U_MORLineNum;
                Lines.U_OprCode = line.U_OprCode;
                Lines.U_RscCode = line.U_RscCode;
                Lines.U_TimeType = line.U_TimeType;
                // Times and hours are copied as the earlier adjustment holds them, without
                // recalculation.
                Lines.U_StartDate = line.U_StartDate;
                Lines.U_StartTime = line.U_StartTime;
                Lines.U_EndDate = line.U_EndDate;
                Lines.U_EndTime = line.U_EndTime;
                Lines.U_WorkingHours = line.U_WorkingHours;
                Lines.U_NrOfResources = line.U_NrOfResources;
            }
        }
    }
}
