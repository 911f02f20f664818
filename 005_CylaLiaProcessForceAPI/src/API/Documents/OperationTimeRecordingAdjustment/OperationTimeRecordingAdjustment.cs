using System.Linq;
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    [UDOObject(ObjectTypes.OperationTimeRecordingAdjustment, ObjectTypes.OperTRecAdj, ObjectTypes.OT_OperationTimeRecordingAdjustment, ObjectTypes.oPF_OperationTimeRecordingAdjustment, ObjectTypes.OperationTimeRecordingsAdjustment, ObjectTypes.DORBEFEN_OTRTA, ObjectTypes.DORBEFEN_OTRAdjust, ObjectTypes.DORBEFEN_OperTRecAdj, ObjectTypes.trORTDocument)]
    public partial class OperationTimeRecordingAdjustment : UDOBean, IOperationTimeRecordingAdjustment
    {
        private readonly OperationTimeRecordingAdjustmentLines lines;
        private readonly OperationTimeRecordingAdjustmentReasons reasons;
        private readonly OperationTimeRecordingAdjustmentEmployeeTimeRecords employeeTimeRecords;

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
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DocDate { get { return Get<DateTime>(); } set { Set(value); } }
        public IOperationTimeRecordingAdjustmentLines Lines { get { return lines; } }
        public IOperationTimeRecordingAdjustmentReasons Reasons { get { return reasons; } }
        public IOperationTimeRecordingAdjustmentEmployeeTimeRecords EmployeeTimeRecords { get { return employeeTimeRecords; } }
    }

    public partial class OperationTimeRecordingAdjustmentLines : ChildBeans<IOperationTimeRecordingAdjustmentLines>, IOperationTimeRecordingAdjustmentLines
    {
        public OperationTimeRecordingAdjustmentLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_ATR1"; }
        }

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

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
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
            foreach (IOperationTimeRecordingAdjustmentEmployeeTimeRecords record in source.EmployeeTimeRecords.Where(p => p.U_BaseLine == lineNum).ToList())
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
