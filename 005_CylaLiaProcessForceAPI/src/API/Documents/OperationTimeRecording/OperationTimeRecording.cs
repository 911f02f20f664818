using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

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
