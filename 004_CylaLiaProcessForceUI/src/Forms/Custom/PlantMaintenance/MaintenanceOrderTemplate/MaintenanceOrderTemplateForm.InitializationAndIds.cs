/*
 * Prepares the maintenance order template form when it loads. InitializeForm freezes the form,
 * adds user-defined fields taken from a template document and sets the report type. It then
 * selects the Tasks folder, fills and formats the combo boxes, resizes the form, and in every case
 * shows and unfreezes it at the end. The combo helpers each fetch their own COM objects from the
 * form, replace the valid values or only change how they are displayed, and release those objects
 * in a finally block. The nested Controls, DataSources, ChooseFromLists and ContextMenu classes
 * follow the form's sections, and the Columns and ColumnIndexes classes build per-matrix column
 * tables.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [LoadForm("DORBEFEN_MainOrdTmp", "UI/Forms/Custom/PlantMaintenance/MaintenanceOrderTemplate/MaintenanceOrderTemplateForm.xml", new string[] { "DORBEFEN_MainOrdTemp" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    partial class MaintenanceOrderTemplateForm : AbstractFormInitializer
    {
        // Passes the application on to the base initializer and starts the form with
        // IsFileDialogDisplayed set to false.
        public MaintenanceOrderTemplateForm(SAPbouiCOM.Application application) : base(application)
        {
            IsFileDialogDisplayed = false;
        }

        // Runs each setup step in a fixed order: user fields, report type, folder selection, combo
        // boxes, then resizing. An exception in any step is reported and not rethrown, so the
        // steps after it are skipped. The finally block still shows and unfreezes the form, so
        // even a partly initialized form appears and can be used.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing holds back redraws while many items change. It is paired with
                // Freeze(false) in the finally block, so an exception cannot leave the form
                // frozen.
                form.Freeze(true);

                #region UDF

                // A template document of type DORBEFEN_OMOTM is created only as the source of the
                // user-defined field definitions. It is not saved or bound to the form here.
                IMaintenanceOrderTemplate template = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OMOTM);

                // The form is passed by ref, so the call may replace the reference this method
                // holds before the later steps use it.
                UDFInitializator.InitializeUserFields(template, ref form);

                #endregion

                // The report type comes from the form's TypeEx with an empty first argument and
                // the fixed "ProcessForce" argument, so every instance of this form type gets the
                // same lookup.
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");

                // Selects the Tasks folder before the form is shown, so the form opens on that
                // tab.
                SelectFolder(form);

                // Runs after the user fields are added and before resizing, so the resizer sees
                // the form with its lists already filled.
                InitializeComboBoxes(form);

                // Runs last, after every item is in place, and passes FormType together with
                // originalXmlWidth and originalXmlHeight.
                FormResizer.ResizeFormOnInitialize(form, FormType, originalXmlWidth, originalXmlHeight);
                
            }
            catch (Exception ex)
            {
                // The true flag and the exception are passed together with the message. Because
                // the exception is caught here, the caller of InitializeForm gets no error.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Set in finally, so the form becomes visible whether initialization succeeded or
                // failed.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Looks up the "TaskTab" item, takes its Specific object as a Folder and selects it. The
        // three COM objects are released in the reverse order they were obtained.
        private void SelectFolder(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item tasksTab = items.Item("TaskTab");
            SAPbouiCOM.Folder folderTasks = tasksTab.Specific as SAPbouiCOM.Folder;

            try
            {
                folderTasks.Select();
            }
            finally
            {
                // Releases the innermost object first, then the item, then the items collection
                // that was fetched from the form.
                Memory.ReleaseComObject(folderTasks);
                Memory.ReleaseComObject(tasksTab);
                Memory.ReleaseComObject(items);
            }
        }

        // Header combos share the one items collection fetched here. The matrix column helpers
        // take the form and fetch their own collections, which they release themselves. Only this
        // collection is released in the finally block below.
        private void InitializeComboBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;

            try
            {
                // One dictionary feeds both the header combo and the DORBEFEN_MOT6 column, so both
                // always offer the same keys and descriptions.
                Dictionary<string, string> MOTypes = MaintenanceOrderTools.GetMOTypes();

                LoadValidValues(items, "MOTypeCmb", MOTypes);
                LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT6", "MOType", MOTypes);

                // The same priority dictionary feeds the header combo and the DORBEFEN_MOT6 Priority
                // column, so the two stay in step.
                Dictionary<string, string> MOPriorities = MaintenanceOrderTools.GetMOPriorities("");

                LoadValidValues(items, "MOPrioCmb", MOPriorities);
                LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT6", "Priority", MOPriorities);

                // One issue type dictionary is loaded into four matrices, DORBEFEN_MOT3, DORBEFEN_MOT4,
                // CurrMat and CurrTools, so all of them show an identical list.
                Dictionary<string, string> issueTypes = MaintenanceOrderTools.GetIssueTypes();
                LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT3", "IssueType", issueTypes);
                LoadValidValuesToColumnComboBox(form, "DORBEFEN_MOT4", "IssueType", issueTypes);
                LoadValidValuesToColumnComboBox(form, "CurrMat", "IssueType", issueTypes);
                LoadValidValuesToColumnComboBox(form, "CurrTools", "IssueType", issueTypes);

                // RTempMoCmb gets no values here; only its display is switched to description
                // only.
                SetExpandType(items, "RTempMoCmb");
                // The MOStatus, MOPriority and Type columns of CheckMtx and RouteCheck keep
                // whatever values they already hold. Only their display changes, and a failure on
                // any one of them is silently ignored by the helper.
                SetExpandTypeToColumnComboBox(form, "CheckMtx", "MOStatus");
                SetExpandTypeToColumnComboBox(form, "RouteCheck", "MOStatus");
                SetExpandTypeToColumnComboBox(form, "CheckMtx", "MOPriority");
                SetExpandTypeToColumnComboBox(form, "RouteCheck", "MOPriority");
                SetExpandTypeToColumnComboBox(form, "CheckMtx", "Type");
                SetExpandTypeToColumnComboBox(form, "RouteCheck", "Type");

            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Sets the combo's ExpandType to et_DescriptionOnly, so the combo shows the description of
        // the selected entry rather than its stored value. The combo and its item are released
        // afterwards.
        private void SetExpandType(SAPbouiCOM.Items items, string comboBoxId)
        {
            SAPbouiCOM.Item item = items.Item(comboBoxId);
            SAPbouiCOM.ComboBox combo = item.Specific as SAPbouiCOM.ComboBox;

            try
            {
                combo.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                Memory.ReleaseComObject(combo);
                Memory.ReleaseComObject(item);
            }
        }

        // Matrix column version of SetExpandType. The matrix, its columns and the column are typed
        // dynamic, so their members are resolved at run time. All five COM objects are released
        // innermost first.
        private void SetExpandTypeToColumnComboBox(SAPbouiCOM.Form form, string matrixId, string columnId)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item itemM = items.Item(matrixId);
            dynamic matrix = itemM.Specific;
            dynamic columns = matrix.Columns;
            dynamic column = columns.Item(columnId);

            try
            {
                column.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
            }
            catch (Exception)
            {
                // An error while setting ExpandType is swallowed without a message, unlike the
                // loading helpers, which report errors. The finally block still runs before the
                // method returns.
                return;
            }
            finally
            {
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemM);
                Memory.ReleaseComObject(items);
            }
        }

        // Replaces every entry in a header combo with the dictionary's pairs and then switches it
        // to description-only display. An empty dictionary leaves the combo with no entries. Keys
        // cannot repeat because they come from dictionary keys.
        private void LoadValidValues(SAPbouiCOM.Items items, string comboBoxId, Dictionary<string, string> data)
        {
            SAPbouiCOM.Item combo = items.Item(comboBoxId);
            SAPbouiCOM.ComboBox comboBox = combo.Specific as SAPbouiCOM.ComboBox;
            SAPbouiCOM.ValidValues validValues = comboBox.ValidValues;

            try
            {
                // Each pass removes the current last entry, so Count falls by one until it reaches
                // zero. For three entries, indexes 2, 1 and 0 are removed in turn and the loop
                // stops at Count 0.
                while (validValues.Count > 0)
                {
                    validValues.Remove((validValues.Count - 1), SAPbouiCOM.BoSearchKey.psk_Index);
                }

                // Entries are added in the dictionary's enumeration order, which sets the order
                // they appear in the list.
                foreach (KeyValuePair<string, string> kvp in data)
                {
                    // The key becomes the stored value and the dictionary value becomes the
                    // description that the user sees.
                    validValues.Add(kvp.Key, kvp.Value);
                }
            }
            catch (Exception ex)
            {
                // If Add fails partway, for example on a key the combo rejects, the list keeps the
                // values added so far. The error is reported to the user.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                // Returning from catch still runs the finally block, so the display mode is set
                // and the COM objects are released.
                return;
            }
            finally
            {
                // Applied inside finally, so the combo switches to description only whether
                // loading finished or failed partway.
                comboBox.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // Released in reverse order: the valid values first, then the combo box, then its
                // item.
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(comboBox);
                Memory.ReleaseComObject(combo);
            }
        }

        // Matrix column version of LoadValidValues. It fetches its own Items collection from the
        // form and reaches the column through dynamic objects. It clears the column's valid
        // values, adds the dictionary's pairs and switches the column to description-only display.
        private void LoadValidValuesToColumnComboBox(SAPbouiCOM.Form form, string matrixId, string columnId, Dictionary<string, string> data)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item itemM = items.Item(matrixId);
            dynamic matrix = itemM.Specific;
            dynamic columns = matrix.Columns;
            dynamic column = columns.Item(columnId);
            dynamic columnValidValues = column.ValidValues;

            try
            {
                // Works like the header version: the last entry is removed on each pass until
                // Count is zero.
                while (columnValidValues.Count > 0)
                {
                    columnValidValues.Remove(columnValidValues.Count - 1, SAPbouiCOM.BoSearchKey.psk_Index);
                }

                // The same dictionary object can be passed for several columns. It is only read
                // here, so it stays unchanged between calls.
                foreach (KeyValuePair<string, string> kvp in data)
                {
                    columnValidValues.Add(kvp.Key, kvp.Value);
                }
            }
            catch (Exception ex)
            {
                // Errors are reported to the user the same way as for header combos, and the
                // values added before the failure stay in the column.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                return;
            }
            finally
            {
                // Set in finally, so the column displays descriptions even after a failed load.
                column.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;
                // Six COM objects are released, from the valid values out to the items collection.
                Memory.ReleaseComObject(columnValidValues);
                Memory.ReleaseComObject(column);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(itemM);
                Memory.ReleaseComObject(items);
            }
        }

        #region Controls declaration

        internal partial class Controls
        {
            /// <summary>
            /// Controls groups control id classes by form section. Its constructor and the
            /// constructors of all its nested classes do nothing.
            /// </summary>
            public Controls()
            { }

            #region Header

            /// <summary>
            /// Controls.Header, TasksChecklist, Route, MaterialList, Tools, Remarks and Attachments
            /// follow the form's sections. Classes with the same name, such as Tools or
            /// TasksChecklist, are told apart only by their nesting.
            /// </summary>
            internal class Header
            {
                public Header()
                { }

            }

            #endregion

            #region Tasks Checklist

            internal partial class TasksChecklist
            {
                /// <summary>
                /// This TasksChecklist sits directly under Controls. A second class with the same
                /// name sits under Controls.Route.
                /// </summary>
                public TasksChecklist()
                { }

                #region Tasks

                internal class Tasks
                {
                    public Tasks()
                    { }

                    #region Columns

                    internal class Columns
                    {
                        public Columns()
                        { }
                    }
                    #endregion

                }

                #endregion

                #region Checklist

                internal class Checklist
                {
                    public Checklist()
                    { }

                    #region Columns

                    internal class Columns
                    {
                        public Columns()
                        { }
                    }

                    #endregion
                }

                #endregion

                #region CurrentChecklist

                internal partial class CurrentChecklist
                {
                    public CurrentChecklist()
                    { }

                    #region Columns

                    internal partial class Columns
                    {
                        public Columns()
                        { }

                        /// <summary>
                        /// Runs once for this type, before its first use, and fills
                        /// AccessControledCells with twelve column ids from Sequence to
                        /// TemplateMaintenanceOrder in the listed order. The list refers to this
                        /// class's own column members, so it holds the same ids they hold.
                        /// </summary>
                        static Columns() {
                            AccessControledCells = new List<string>() 
                            { 
                                Columns.Sequence
                                , Columns.CheckCode
                                , Columns.CheckScope
                                , Columns.RequiredEntry
                                , Columns.Done
                                , Columns.MeterType
                                , Columns.Aspect
                                , Columns.PointType
                                , Columns.Findings
                                , Columns.MiCode
                                , Columns.FollowUp
                                , Columns.TemplateMaintenanceOrder
                            };
                        }

                        public partial class ColumnIndexes {
                            /// <summary>
                            /// Builds a table from each column's UniqueID to its zero-based
                            /// position in the matrix. With columns "A", "B" and "C" in that order,
                            /// the table holds A→0, B→1 and C→2. The table reflects the matrix only
                            /// as it was at construction, so columns added or moved later are not
                            /// in it.
                            /// </summary>
                            public ColumnIndexes(SAPbouiCOM.Matrix mtx) {
                                // A new dictionary is created for every instance, so separate
                                // ColumnIndexes objects never share a table.
                                this.Columns = new Dictionary<string, int>();
                                {
                                    SAPbouiCOM.Columns columns = mtx.Columns;
                                    // Count is read once, so the loop covers exactly the columns
                                    // present when it starts.
                                    int count = columns.Count;
                                    for(int idx = 0; idx < count; idx++) {
                                        var col = columns.Item(idx);
                                        String uid = col.UniqueID;
                                        // Dictionary.Add throws ArgumentException if two columns
                                        // report the same UniqueID, and the constructor then
                                        // fails.
                                        this.Columns.Add(uid, idx);
                                    }
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }

            #endregion

            #region Route

            internal partial class Route
            {
                /// <summary>
                /// Route holds the route-related sections: its own TasksChecklist, Materials and
                /// Tools. They are separate from the classes of the same names directly under
                /// Controls.
                /// </summary>
                public Route()
                { }

                #region Tasks Checklist

                internal partial class TasksChecklist
                {
                    /// <summary>
                    /// This TasksChecklist adds Templates and CurrentTasks to the Tasks, Checklist
                    /// and CurrentChecklist sections found in the top-level version.
                    /// </summary>
                    public TasksChecklist()
                    { }

                    #region Templates

                    internal class Templates
                    {
                        public Templates()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }
                    #endregion

                    #region Tasks

                    internal class Tasks
                    {
                        public Tasks()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion

                    }

                    #endregion

                    #region Checklist

                    internal class Checklist
                    {
                        public Checklist()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion

                    #region CurrentTasks

                    internal class CurrentTasks
                    {
                        public CurrentTasks()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }
                    #endregion

                    #region CurrentChecklist

                    internal partial class CurrentChecklist
                    {
                        public CurrentChecklist()
                        { }

                        #region Columns

                        internal partial class Columns
                        {
                            public Columns()
                            { }

                            /// <summary>
                            /// Fills AccessControledCells with the same twelve column ids, in the
                            /// same order, as the Tasks Checklist current checklist. Both current
                            /// checklist matrices therefore share one list.
                            /// </summary>
                            static Columns() {
                                AccessControledCells = new List<string>() 
                                { 
                                    Columns.Sequence
                                    , Columns.CheckCode
                                    , Columns.CheckScope
                                    , Columns.RequiredEntry
                                    , Columns.Done
                                    , Columns.MeterType
                                    , Columns.Aspect
                                    , Columns.PointType
                                    , Columns.Findings
                                    , Columns.MiCode
                                    , Columns.FollowUp
                                    , Columns.TemplateMaintenanceOrder
                                };
                            }

                            public partial class ColumnIndexes {
                                /// <summary>
                                /// Same mapping as the Tasks Checklist version: each column's
                                /// UniqueID maps to its zero-based index, and a repeated UniqueID
                                /// makes Add throw.
                                /// </summary>
                                public ColumnIndexes(SAPbouiCOM.Matrix mtx) {
                                    this.Columns = new Dictionary<string, int>();
                                    {
                                        SAPbouiCOM.Columns columns = mtx.Columns;
                                        int count = columns.Count;
                                        for(int idx = 0; idx < count; idx++) {
                                            var col = columns.Item(idx);
                                            String uid = col.UniqueID;
                                            this.Columns.Add(uid, idx);
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                }

                #endregion

                #region Material Check

                /// <summary>
                /// Route.Materials separates DbMaterials from CurrentMaterial, each with its own
                /// Columns class.
                /// </summary>
                internal class Materials
                {
                    public Materials()
                    { }

                    #region DbMaterials

                    internal class DbMaterials
                    {
                        public DbMaterials()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion

                    #region CurrentMaterial

                    internal class CurrentMaterial
                    {
                        public CurrentMaterial()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion
                }

                #endregion

                #region Tools

                /// <summary>
                /// Route.Tools separates DbTools from CurrentTools in the same way Materials
                /// separates its two matrices.
                /// </summary>
                internal class Tools
                {
                    public Tools()
                    { }

                    #region DbTools

                    internal class DbTools
                    {
                        public DbTools()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion

                    #region CurrentTools

                    internal class CurrentTools
                    {
                        public CurrentTools()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion
                }

                #endregion
            }

            #endregion

            #region MaterialList

            /// <summary>
            /// MaterialList directly under Controls is a different class from Route.Materials, so
            /// code must name the nesting to reach the right one.
            /// </summary>
            internal class MaterialList
            {
                public MaterialList()
                { }

                #region Columns

                internal class Columns
                {
                    public Columns()
                    { }
                }

                #endregion
            }

            #endregion

            #region Tools

            /// <summary>
            /// This Tools sits directly under Controls. It is a different type from
            /// Controls.Route.Tools, even though both nest a Columns class.
            /// </summary>
            internal class Tools
            { 
                public Tools()
                { }
                #region Columns

                internal class Columns
                {
                    public Columns()
                    { }
                }

                #endregion
            }

            #endregion

            #region Remarks

            /// <summary>
            /// Remarks has no nested Columns class, unlike Attachments below it.
            /// </summary>
            internal class Remarks
            {
                public Remarks()
                { }
            }

            #endregion

            #region Attachments

            internal class Attachments
            {
                public Attachments()
                { }

                #region Columns

                internal class Columns
                {
                    public Columns()
                    { }
                }

                #endregion
            }

            #endregion
        }
        #endregion

        #region DataSources declaration

        // DataSources splits its classes into DataTables and UserDataSources, grouped by the same
        // form sections that Controls uses.
        internal class DataSources
        {
            public DataSources()
            { }

            #region DataTables

            /// <summary>
            /// DataTables covers the top-level current checklist and, under Route, the current
            /// tasks, checklist, materials and tools tables, each with a Columns class.
            /// </summary>
            internal class DataTables
            {
                public DataTables()
                { }

                #region CurrentChecklist
                internal class CurrentChecklist
                {
                    public CurrentChecklist()
                    { }

                    #region Columns

                    internal class Columns
                    {
                        public Columns()
                        { }
                    }

                    #endregion
                }

                #endregion

                #region Route

                internal class Route
                {
                    public Route()
                    { }

                    #region CurrentTasks
                    internal class CurrentTasks
                    {
                        public CurrentTasks()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }
                    #endregion

                    #region CurrentChecklist
                    internal class CurrentChecklist
                    {
                        public CurrentChecklist()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }
                    #endregion

                    #region CurrentMaterials

                    internal class CurrentMaterials
                    {
                        public CurrentMaterials()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion

                    #region CurrentTools

                    internal class CurrentTools
                    {
                        public CurrentTools()
                        { }

                        #region Columns

                        internal class Columns
                        {
                            public Columns()
                            { }
                        }

                        #endregion
                    }

                    #endregion
                }

                #endregion
            }

            #endregion

            #region UserDataSources

            /// <summary>
            /// UserDataSources nests one class per section and keeps no Columns level. Under Route
            /// it uses the plural name Checklists where Controls uses Checklist.
            /// </summary>
            internal class UserDataSources
            {
                public UserDataSources()
                { }

                #region Header

                internal class Header
                {
                    public Header()
                    { }
                }

                #endregion

                #region Tasks Checklist

                #region Tasks

                internal class Tasks
                { 
                    public Tasks()
                    { }
                }

                #endregion

                #region Checklist

                internal class Checklist
                {
                    public Checklist()
                    { }
                }

                #endregion

                #endregion

                #region Route

                internal class Route
                {
                    public Route()
                    { }

                    #region Templates

                    internal class Templates
                    {
                        public Templates()
                        { }
                    }

                    #endregion

                    #region Tasks

                    internal class Tasks
                    {
                        public Tasks()
                        { }
                    }

                    #endregion

                    #region Checklist

                    internal class Checklists
                    {
                        public Checklists()
                        { }
                    }

                    #endregion

                    #region Materials

                    internal class Materials
                    {
                        public Materials()
                        { }
                    }

                    #endregion

                    #region Tools

                    internal class Tools
                    {
                        public Tools()
                        { }
                    }
                    #endregion
                }

                #endregion

                #region MaterialList

                internal class MaterialList
                {
                    public MaterialList()
                    { }
                }

                #endregion

                #region Tools

                internal class Tools
                {
                    public Tools()
                    { }
                }

                #endregion

                #region Attachments

                internal class Attachments
                {
                    public Attachments()
                    { }
                }

                #endregion
            }

            #endregion
        }

        #endregion

        #region ChooseFromLists declaration

        // ChooseFromLists follows the same section split as Controls: header, task checklist and
        // route. It also has separate MaterialList, Materials and Tools classes at the top level.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            { }

            #region Header

            internal class Header
            {
                public Header()
                { }
            }

            #endregion

            #region Tasks Checklist

            internal class TasksChecklist
            {
                public TasksChecklist()
                { }

                #region Tasks

                internal class Tasks
                {
                    public Tasks()
                    { }
                }
                #endregion

                #region Checklists
                internal class Checklists
                {
                    public Checklists()
                    { }
                }

                #endregion
            }

            #endregion

            #region Route

            /// <summary>
            /// ChooseFromLists.Route carries its own MaterialList, Materials and Tools. These are
            /// separate from the classes of the same names at the top level of ChooseFromLists.
            /// </summary>
            internal class Route
            {
                public Route()
                { }

                #region Templates

                internal class Templates
                {
                    public Templates()
                    { }
                }

                #endregion

                #region Tasks

                internal class Tasks
                {
                    public Tasks()
                    { }
                }

                #endregion

                #region Checklists

                internal class Checklists
                {
                    public Checklists()
                    { }
                }

                #endregion

                #region MaterialList

                internal class MaterialList
                {
                    public MaterialList()
                    { }
                }

                #endregion

                #region Materials

                internal class Materials
                {
                    public Materials()
                    { }
                }

                #endregion

                #region Tools

                internal class Tools
                {
                    public Tools()
                    { }
                }

                #endregion
            }

            #endregion

            #region MaterialList

            internal class MaterialList
            {
                public MaterialList()
                { }
            }

            #endregion

            #region Materials

            internal class Materials
            {
                public Materials()
                { }
            }

            #endregion

            #region Tools

            internal class Tools
            {
                public Tools()
                { }
            }

            #endregion
        }

        #endregion

        #region ContextMenu declaration

        // ContextMenu is the form's class for context menu ids. It nests nothing and has only an
        // empty constructor.
        internal class ContextMenu
        {
            public ContextMenu()
            { }
        }

        #endregion
    }
}
