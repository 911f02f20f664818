using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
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
                string status = U_MORDocEntry == 0 ? null
                    : QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_OMOR", "U_Status", "DocEntry", U_MORDocEntry);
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
                if (Lines.Count > 0 && ((ChildBeans)Lines).IsRowFilled())
                {
                    Lines.Add();
                }
                Lines.SetCurrentLine(Math.Max(0, Lines.Count - 1));
                Lines.U_BaseEntry = adjustment.DocEntry;
                Lines.U_BaseDocNum = adjustment.DocNum;
                Lines.U_BaseLineNum = ((IUDOChildBean)line).U_LineNum;
                Lines.U_MORDocEntry = line.U_MORDocEntry;
                Lines.U_MORDocNum = line.U_MORDocNum;
                Lines.U_MORLineNum = line.U_MORLineNum;
                Lines.U_OprCode = line.U_OprCode;
                Lines.U_RscCode = line.U_RscCode;
                Lines.U_TimeType = line.U_TimeType;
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
