using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrder
{
    internal partial class MaintenanceOrderForm
    {
        /// <summary>Whether the attachments' file dialog is open (the constructor clears it).</summary>
        internal static bool IsFileDialogDisplayed { get; set; }

        internal partial class Controls
        {
            internal partial class TasksChecklist
            {
                internal partial class CurrentChecklist
                {
                    internal partial class Columns
                    {
                        /// <summary>The checklist columns whose cells the checkpoint type opens or locks.</summary>
                        internal static List<string> AccessControledCells { get; private set; }

                        // The column UIDs of the current task's checklist matrix (CheckMtx).
                        internal const string Sequence = "Sequence";
                        internal const string CheckCode = "CheckCode";
                        internal const string CheckScope = "CheckScope";
                        internal const string RequiredEntry = "ReqEntry";
                        internal const string MeterType = "MeterType";
                        internal const string AspectPoint = "AspctPoint";
                        internal const string MethodCode = "MethodCode";
                        internal const string Condition = "Condition";
                        internal const string Findings = "Findings";
                        internal const string MiCode = "MICode";
                        internal const string TemplateMaintenanceOrder = "TemplateMO";

                        public partial class ColumnIndexes
                        {
                            /// <summary>The position of each column of the matrix by its UniqueID.</summary>
                            public Dictionary<string, int> Columns { get; private set; }
                        }
                    }
                }
            }

            internal partial class Route
            {
                internal partial class TasksChecklist
                {
                    internal partial class CurrentChecklist
                    {
                        internal partial class Columns
                        {
                            /// <summary>The route checklist columns whose cells the checkpoint type opens or locks.</summary>
                            internal static List<string> AccessControledCells { get; private set; }

                            // The column UIDs of the route's checklist matrix (RouteCheck).
                            internal const string Sequence = "Sequence";
                            internal const string CheckCode = "CheckCode";
                            internal const string CheckScope = "CheckScope";
                            internal const string RequiredEntry = "ReqEntry";
                            internal const string Done = "Done";
                            internal const string MeterType = "MeterType";
                            internal const string Aspect = "Aspect";
                            internal const string PointType = "PointType";
                            internal const string AspectPoint = "AspctPoint";
                            internal const string Findings = "Findings";
                            internal const string MiCode = "MICode";
                            internal const string FollowUp = "FollowUp";
                            internal const string TemplateMaintenanceOrder = "TemplateMO";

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
    }
}
