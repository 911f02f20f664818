/*
 * Sets up the maintenance order template form after SAP Business One loads it from the XML named
 * in the LoadForm attribute, which also lists the licence types the form needs. InitializeForm
 * freezes the form and prepares its user fields from an empty template document. It then sets the
 * report type, opens the "TaskTab" folder, fills the combo boxes and resizes the form, and it
 * always shows and unfreezes the form at the end. The nested classes group the form's control,
 * data source, choose-from-list and context menu identifiers by tab. Each helper gets the COM
 * objects it needs from the form and releases them in a finally block, innermost object first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Checklist;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Material;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Tool;
using CylaLia.ProcessForce.API.PlantMaintenance.Checklist.Setters;
using CylaLia.ProcessForce.API.PlantMaintenance.Common.Events;
using CylaLia.ProcessForce.API.PlantMaintenance.Common.Setters;
using CylaLia.ProcessForce.API.PlantMaintenance.Material.Setters;
using CylaLia.ProcessForce.API.PlantMaintenance.Task.Setters;
using CylaLia.ProcessForce.API.PlantMaintenance.Tool.Setters;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Forms.Cache;
using CylaLia.ProcessForce.UI.Tools.Attachments;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections.Generic;
using Application = SAPbouiCOM.Application;
using Setters = CylaLia.ProcessForce.API.PlantMaintenance.MaintenanceOrderTemplate.Setters;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [LoadForm("DORBEFEN_MainOrdTmp", "UI/Forms/Custom/PlantMaintenance/MaintenanceOrderTemplate/MaintenanceOrderTemplateForm.xml", new string[] { "DORBEFEN_MainOrdTemp" }, RequiredLicenceType.PMBase, RequiredLicenceType.BasicManufacturing)]
    internal partial class MaintenanceOrderTemplateForm : AbstractFormInitializer
    {
        #region Constructor

        // Passes the SAP UI application to the base initializer and starts with the file dialog
        // flag cleared.
        public MaintenanceOrderTemplateForm(Application application) : base(application)
        {
            IsFileDialogDisplayed = false;
        }

        #endregion Constructor

        #region Load form Resources

        /// <summary>
        /// Controls Page1
        /// </summary>
        internal partial class Controls
        {
            /// <summary>
            /// Identifiers for the header area, grouped by tab like the classes that follow.
            /// </summary>
            internal class Header
            {
            }

            internal partial class TasksChecklist
            {
                #region SAP Ids Tasks Tab

                /// <summary>
                /// Identifiers for the Tasks tab; Columns holds the task matrix column IDs.
                /// </summary>
                internal class Tasks
                {
                    internal class Columns
                    {
                    }
                }

                #endregion SAP Ids Tasks Tab

                #region SAP Ids Checklist Tab

                /// <summary>
                /// Identifiers for the Checklist tab; Columns holds the checklist matrix column
                /// IDs.
                /// </summary>
                internal class Checklist
                {

                    internal class Columns
                    {
                    }
                }

                #endregion SAP Ids Checklist Tab

                #region SAP Ids Current Checklist

                internal partial class CurrentChecklist
                {
                    internal partial class Columns
                    {
                        public partial class ColumnIndexes
                        {
                            /// <summary>
                            /// Maps each column's UniqueID to its zero-based position in the given
                            /// matrix, so code can find a column by name. For example, a matrix
                            /// with columns "#", "Seq" and "Code" gives {"#": 0, "Seq": 1, "Code":
                            /// 2}. Dictionary.Add throws ArgumentException if two columns share a
                            /// UniqueID.
                            /// </summary>
                            public ColumnIndexes(SAPbouiCOM.Matrix mtx)
                            {
                                // A new dictionary per instance, so the positions always describe
                                // the matrix passed to this constructor.
                                Columns = new Dictionary<string, int>();

                                var clms = mtx.Columns;
                                // Despite its name, this is the column count; it is read once and
                                // bounds the loop.
                                var index = clms.Count;
                                for (int i = 0; i < index; i++)
                                {
                                    // Columns are fetched by zero-based position, which is the
                                    // value stored for each name.
                                    var colName = clms.Item(i).UniqueID;

                                    Columns.Add(colName, i);
                                }
                            }
                        }

                        /// <summary>
                        /// Runs once, before this class is first used. Static field initializers
                        /// run before this body, so the column ID values listed here are already
                        /// set. The list holds twelve column IDs of the current checklist matrix,
                        /// in the order written.
                        /// </summary>
                        static Columns()
                        {
                            AccessControledCells = new List<string>{
                                                 Sequence,
                                                 CheckCode,
                                                 CheckScope,
                                                 RequiredEntry,
                                                 Done,
                                                 MeterType,
                                                 Aspect,
                                                 PointType,
                                                 Findings,
                                                 MiCode,
                                                 FollowUp,
                                                 TemplateMaintenanceOrder,
                            };
                        }
                    }
                }

                #endregion SAP Ids Current Checklist

            }

            internal partial class Route
            {

                /// <summary>
                /// Controls Tasks Checklist tab
                /// </summary>
                internal partial class TasksChecklist
                {
                    /// <summary>
                    /// Identifiers for the route template matrix on the Route tab.
                    /// </summary>
                    internal class Templates
                    {
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Tasks Tab
                    /// </summary>
                    internal class Tasks
                    {
                        /// <summary>
                        /// Column IDs for the task matrix on the Route tab.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Checklist Tab
                    /// </summary>
                    internal class Checklist
                    {
                        /// <summary>
                        /// Column IDs for the checklist matrix on the Route tab.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    ///Current Tasks Section
                    /// </summary>
                    internal class CurrentTasks
                    {
                        /// <summary>
                        /// Column IDs for the current tasks section of the Route tab.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Current Checklist section
                    /// </summary>
                    internal partial class CurrentChecklist
                    {
                        internal partial class Columns
                        {
                            public partial class ColumnIndexes
                            {
                                /// <summary>
                                /// Same name-to-position mapping as the Tasks Checklist version,
                                /// built for the Route tab's current checklist matrix. A separate
                                /// type keeps the two matrices' mappings apart. A repeated UniqueID
                                /// makes Add throw.
                                /// </summary>
                                public ColumnIndexes(SAPbouiCOM.Matrix mtx)
                                {
                                    // Created per instance so an index set never mixes two
                                    // matrices.
                                    Columns = new Dictionary<string, int>();

                                    var clms = mtx.Columns;
                                    // The column count, read once before the loop.
                                    var index = clms.Count;
                                    for (int i = 0; i < index; i++)
                                    {
                                        // Each column's UniqueID becomes a key, and its loop
                                        // position i becomes the value.
                                        var colName = clms.Item(i).UniqueID;

                                        // Positions run from 0 to count − 1 with no gaps, because
                                        // each loop step adds exactly one entry.
                                        Columns.Add(colName, i);
                                    }
                                }
                            }

                            /// <summary>
                            /// Builds this type's list from the same twelve column names as the
                            /// Tasks Checklist version. Each list refers to its own class's
                            /// constants, so the lists stay separate even where the IDs match.
                            /// </summary>
                            static Columns()
                            {
                                AccessControledCells = new List<string>{
                                                 Sequence,
                                                 CheckCode,
                                                 CheckScope,
                                                 RequiredEntry,
                                                 Done,
                                                 MeterType,
                                                 Aspect,
                                                 PointType,
                                                 Findings,
                                                 MiCode,
                                                 FollowUp,
                                                 TemplateMaintenanceOrder,
                            };
                            }
                        }
                    }
                }

                /// <summary>
                /// Controls Materials Tools tab
                /// </summary>
                internal class Materials
                {
                    /// <summary>
                    /// Column IDs for the material matrix on the Route tab's Materials section.
                    /// </summary>
                    internal class DbMaterials
                    {
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Column IDs for the current material matrix on the Route tab.
                    /// </summary>
                    internal class CurrentMaterial
                    {
                        internal class Columns
                        {

                        }
                    }

                }

                /// <summary>
                /// Route tab tool identifiers, split into the tool matrix and the current tools
                /// matrix.
                /// </summary>
                internal class Tools
                {
                    /// <summary>
                    /// Column IDs for the tool matrix in the Route tab's Tools section.
                    /// </summary>
                    internal class DbTools
                    {
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Column IDs for the current tools matrix on the Route tab.
                    /// </summary>
                    internal class CurrentTools
                    {
                        internal class Columns
                        {
                        }
                    }
                }
            }

            /// <summary>
            /// Controls Material List tab
            /// </summary>
            internal class MaterialList
            {
                /// <summary>
                /// Column IDs for the matrix on the Material List tab.
                /// </summary>
                internal class Columns
                {
                }
            }

            /// <summary>
            /// Controls Tools tab
            /// </summary>
            internal class Tools
            {
                /// <summary>
                /// Column IDs for the matrix on the Tools tab.
                /// </summary>
                internal class Columns
                {
                }
            }

            /// <summary>
            /// Identifiers for the Remarks tab.
            /// </summary>
            internal class Remarks
            {
            }

            /// <summary>
            /// Identifiers for the Attachments tab and its matrix columns.
            /// </summary>
            internal class Attachments
            {
                internal class Columns
                {
                }
            }
        }

        /// <summary>
        /// Data Sources
        /// </summary>
        internal class DataSources
        {
            /// <summary>
            /// Data table identifiers, grouped by the section whose matrix each table feeds.
            /// </summary>
            internal class DataTables
            {
                #region Current Checklist

                /// <summary>
                /// Data table and column IDs behind the current checklist matrix.
                /// </summary>
                internal class CurrentChecklist
                {
                    internal class Columns
                    {
                    }
                }

                #endregion Current Checklist

                #region Current Route

                /// <summary>
                /// Route Tab
                /// </summary>
                internal class Route
                {
                    /// <summary>
                    /// Current Tasks
                    /// </summary>
                    internal class CurrentTasks
                    {
                        /// <summary>
                        /// Column IDs of the data table behind the Route tab's current tasks.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Current Checklist
                    /// </summary>
                    internal class CurrentChecklist
                    {
                        /// <summary>
                        /// Column IDs of the data table behind the Route tab's current checklist.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Current Materials
                    /// </summary>
                    internal class CurrentMaterials
                    {
                        /// <summary>
                        /// Column IDs of the data table behind the Route tab's current materials.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }

                    /// <summary>
                    /// Current Tools
                    /// </summary>
                    internal class CurrentTools
                    {
                        /// <summary>
                        /// Column IDs of the data table behind the Route tab's current tools.
                        /// </summary>
                        internal class Columns
                        {
                        }
                    }
                }

                #endregion Current Route
            }

            /// <summary>
            /// User data source identifiers, grouped by the tab whose controls they bind.
            /// </summary>
            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class Tasks
                {
                }

                internal class Checklist
                {
                }

                /// <summary>
                /// User data sources for the Route tab, one class per section.
                /// </summary>
                internal class Route
                {
                    internal class Templates
                    {
                    }

                    internal class Tasks
                    {
                    }

                    internal class Checklists
                    {
                    }

                    internal class Materials
                    {
                    }

                    internal class Tools
                    {
                    }
                }

                /// <summary>
                /// User data sources for the Material List tab.
                /// </summary>
                internal class MaterialList
                {
                }

                internal class Tools
                {
                }

                /// <summary>
                /// User data sources for the Attachments tab.
                /// </summary>
                internal class Attachments
                {
                }
            }
        }

        // Choose-from-list identifiers, grouped by the tab and section that open them.
        internal class ChooseFromLists
        {
            internal class Header
            {
            }

            /// <summary>
            /// Choose-from-lists for the task and checklist matrices on the Tasks Checklist tab.
            /// </summary>
            internal class TasksChecklist
            {
                internal class Tasks
                {
                }

                internal class Checklists
                {
                }
            }

            /// <summary>
            /// Route Tab
            /// </summary>
            internal class Route
            {
                internal class Templates
                {
                }

                internal class Tasks
                {
                }

                internal class Checklists
                {
                }

                internal class MaterialList
                {
                }

                internal class Materials
                {
                }

                internal class Tools
                {
                }
            }

            /// <summary>
            /// Choose-from-list for the Material List tab.
            /// </summary>
            internal class MaterialList
            {
            }

            internal class Materials
            {
            }

            /// <summary>
            /// Choose-from-list for the Tools tab.
            /// </summary>
            internal class Tools
            {
            }
        }

        // Context menu identifiers used by this form.
        internal class ContextMenu
        {
        }

        #endregion Load form Resources

        // Runs the setup steps in a fixed order while the form is frozen. Any exception goes to
        // the error handler, which is asked to display and rethrow it. The finally block still
        // makes the form visible and unfreezes it, so a failed setup never leaves it hidden or
        // frozen.
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops the form redrawing while many items and combo boxes change below.
                form.Freeze(true);

                // An empty template document is created here only to be handed to the user-field
                // initializer.
                IMaintenanceOrderTemplate doc = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintenanceOrderTemplate);

                // The form is passed by ref, so the initializer can give back a different form
                // reference; later steps use whatever it returns.
                UDFInitializator.InitializeUserFields(doc, ref form);

                // The report type is looked up from the form's TypeEx and the "ProcessForce" name.
                form.ReportType = CylaLia.Core.UI.Tools.ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                // Opens the form on the "TaskTab" folder.
                SelectFolder(form);
                InitializeComboBoxes(form);
                // Resizing comes last so it acts on items that already have their values and
                // settings, scaling from the XML's original width and height.
                FormResizer.ResizeFormOnInitialize(form, FormType, originalXmlWidth, originalXmlHeight);
            }
            catch (System.Exception ex)
            {
                // throwException: true makes the handler rethrow after it records and shows the
                // message.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, throwException: true, ex);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Finds the "TaskTab" item and selects it as a folder. The finally block releases the
        // folder, the item and the items collection even if Select throws.
        private void SelectFolder(Form form)
        {
            var items = form.Items;
            var folderItem = items.Item("TaskTab");
            // The "as" cast gives null if the item is not a Folder, and the Select call below
            // would then throw.
            var folder = folderItem.Specific as Folder;

            try
            {
                folder.Select();
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(folder);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(folderItem);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // Loads valid values into the header combo boxes and matrix column combo boxes, then sets
        // some of them to show descriptions only. Values are loaded before the expand types are
        // set. Only this method's own Items collection is released here; each helper fetches and
        // releases its own.
        private void InitializeComboBoxes(Form form)
        {
            var items = form.Items;

            try
            {
                #region Header

                // The same maintenance order types feed the header combo box and the "MOType"
                // column of the "DORBEFEN_MOT6" matrix.
                var motypes = MaintenanceOrderTools.GetMOTypes();
                MaintenanceOrderTools.LoadValidValues(items, "MOTypeCmb", motypes);

                #endregion Header

                #region Route Tab

                // "DORBEFEN_MOT6" is the matrix in the Route Tab region.
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT6", "MOType", motypes);

                #endregion Route Tab

                #region Checklist

                // One status list, fetched once, feeds the MOStatus column of both checklist
                // matrices.
                var mostatuses = MaintenanceOrderTools.GetMOStatuses();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CheckMtx", "MOStatus", mostatuses);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "RouteCheck", "MOStatus", mostatuses);

                #endregion Checklist

                #region Priority

                // One priority list serves the header combo box and three matrix columns. The
                // column is named "Priority" in "DORBEFEN_MOT6" and "MOPriority" in the two checklist
                // matrices.
                var mopriorities = MaintenanceOrderTools.GetMOPriorities("");
                MaintenanceOrderTools.LoadValidValues(items, "MOPrioCmb", mopriorities);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CheckMtx", "MOPriority", mopriorities);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT6", "Priority", mopriorities);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "RouteCheck", "MOPriority", mopriorities);

                #endregion Priority

                #region Matrix tools trow

                // One issue type list feeds the IssueType column of four material and tool
                // matrices, so all four offer the same choices.
                var issueTypes = MaintenanceOrderTools.GetIssueTypes();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT3", "IssueType", issueTypes);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT4", "IssueType", issueTypes);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CurrMat", "IssueType", issueTypes);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CurrTools", "IssueType", issueTypes);
                #endregion Matrix tools trow

                #region ExpandType

                // Description-only display shows each value's description instead of its code.
                // These two combo boxes get no values loaded in this method.
                SetExpandType(items, "MoStsCmb");
                SetExpandType(items, "RTempMoCmb");

                SetExpandTypeToColumnComboBox(form, "CheckMtx", "MOStatus");

                SetExpandTypeToColumnComboBox(form, "RouteCheck", "MOStatus");

                SetExpandTypeToColumnComboBox(form, "CheckMtx", "MOPriority");

                SetExpandTypeToColumnComboBox(form, "RouteCheck", "MOPriority");

                // "Type" and "SrcFollUp" get description-only display although this method loads
                // no values into them.
                SetExpandTypeToColumnComboBox(form, "CheckMtx", "Type");

                SetExpandTypeToColumnComboBox(form, "RouteCheck", "Type");

                SetExpandTypeToColumnComboBox(form, "CheckMtx", "SrcFollUp");

                SetExpandTypeToColumnComboBox(form, "RouteCheck", "SrcFollUp");

                #endregion ExpandType
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }

        // Sets one header combo box to show descriptions only. Unlike the column version, it
        // catches nothing, so a failure reaches InitializeForm's handler. The combo box and item
        // are released even on failure.
        private void SetExpandType(SAPbouiCOM.Items items, string comboBoxId)
        {
            var item = items.Item(comboBoxId);
            // A null here, from an item that is not a ComboBox, makes the next assignment throw
            // inside try, so the releases still run.
            var comboBox = item.Specific as ComboBox;

            try
            {
                comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(comboBox);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
            }
        }

        // Sets one matrix column to show descriptions only. Failures while looking up the matrix
        // or column happen before the try and propagate. A failure while setting ExpandType is
        // swallowed, so one unsuitable column does not stop the others.
        private void SetExpandTypeToColumnComboBox(Form form, string matrixId, string columnId)
        {
            var items = form.Items;
            var item = items.Item(matrixId);
            // dynamic binds Columns and Item at run time to whatever object Specific returns, so
            // any matrix-like item with those members works here.
            dynamic matrix = item.Specific;

            var columns = matrix.Columns;
            var column = columns.Item(columnId);

            try
            {
                column.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // Objects are released from the innermost (column) out to the outermost (items
                // collection).
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(column);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(matrix);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
