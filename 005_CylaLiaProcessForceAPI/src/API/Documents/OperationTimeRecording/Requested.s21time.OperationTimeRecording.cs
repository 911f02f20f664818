// Members of the operation time recording that the time recording screen's item handler
// (004 OperationTimeRecordingsEventHandler.5 and .7) calls and that no copy of the object declares.
using System.Linq;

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
