using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.OperationTimeRecordingAdjustment
{
    public partial interface IOperationTimeRecordingAdjustmentLines
    {
        int U_BaseEntry { get; set; }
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
            var recording = (IOperationTimeRecording)UdoFactoryClass.CreateDocument(Token, ObjectTypes.OperationTimeRecording);
            if (recording.GetByKey(docEntry) != 0)
            {
                throw new InvalidOperationException(recording.ErrorDescription);
            }
            foreach (IOperationTimeRecordingLines line in recording.Lines)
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
                Lines.U_BaseEntry = recording.DocEntry;
                Lines.U_BaseDocNum = recording.DocNum;
                Lines.U_BaseLineNum = ((IUDOChildBean)line).U_LineNum;
                Lines.U_MORDocEntry = line.U_BaseEntry;
                Lines.U_MORDocNum = line.U_BaseDocNum;
                Lines.U_MORLineNum = line.U_BaseLineNum;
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
