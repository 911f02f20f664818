using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task
{
    internal partial class TaskForm
    {
        /// <summary>The form type of the task screen (the one its [LoadForm] names).</summary>
        internal new const string FormType = "DORBEFEN_Task";

        /// <summary>Whether the attachments' file dialog is open (the constructor clears it).</summary>
        internal static bool IsFileDialogDisplayed { get; set; }

        internal partial class Controls
        {
            internal partial class Checklists
            {
                internal partial class Columns
                {
                    /// <summary>The checklist columns whose cells the checkpoint type opens or locks.</summary>
                    internal static List<string> AccessControledCells { get; private set; }

                    // The column UIDs of the checklist matrix (DORBEFEN_TSK1); those the handlers name are used as named.
                    internal const string Sequence = "Sequence";
                    internal const string CheckpointCode = "CheckCode";
                    internal const string CheckpointScope = "CheckScope";
                    internal const string Type = "Type";
                    internal const string RequiredEntry = "ReqEntry";
                    internal const string Done = "Done";
                    internal const string MeterType = "MeterType1";
                    internal const string Aspect = "Aspect";
                    internal const string PointType = "PointType";
                    internal const string Findings = "Findings";
                    internal const string MiCode = "MICode";
                    internal const string FollowUp = "FollowUp";
                    internal const string MemoFollowUp = "MemoFollUp";
                    internal const string Remarks = "Remarks";
                    internal const string TemplateMaintenanceOrder = "TempMO";

                    public partial class ColumnIndexes
                    {
                        /// <summary>The position of each column of the matrix by its UniqueID.</summary>
                        public Dictionary<string, int> Columns { get; private set; }
                    }
                }
            }
        }
    }
}
