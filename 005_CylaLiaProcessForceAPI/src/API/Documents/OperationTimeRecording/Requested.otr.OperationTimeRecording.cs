using System.Linq;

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
            get { return Count == 0 ? null : ((OperationTimeRecordingLines)Childs[CurrentPos]).operationStatus; }
            set
            {
                if (Count == 0)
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
