/*
 * Sets up the DORBEFEN_Task form for a Task document and controls which checklist matrix cells can
 * be edited. InitializeForm runs while the form is frozen: it creates a Task UDO to add user
 * fields, selects the InsTab folder, sets combo box display modes and fills the UpdateBy,
 * MoPriority and MoStatus columns of the DORBEFEN_TSK1 matrix.
 * SetColumnsAccessOnCheckpointListMatrix takes a form and a loaded Task. For each checklist line
 * it builds editable flags from the checkpoint type and applies them all in one CommonSetting XML
 * update. Column positions are read from the matrix once and cached per form in FormDataHolder,
 * and the COM objects taken from the form are released in finally blocks.
 */
using CylaLia.Core.DI.Base.MatrixFormSearching;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task
{
    using System;

    using CylaLia.Core;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Common;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
    using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
    using CylaLia.ProcessForce.API.Items;
    using CylaLia.ProcessForce.API.UI;
    using CylaLia.ProcessForce.API.UI.Tools;

    using SAPbouiCOM;

    using Settings;
    using CylaLia.ProcessForce.API.Production.OperationConfirmation;
    using CylaLia.ProcessForce.ProductionForce.Units;
    using PostSharp.Patterns.Diagnostics;
    using System.Linq;
    using System.Xml.Linq;

    [LoadForm("DORBEFEN_Task", "UI/Forms/Custom/PlantMaintenance/Task/TaskForm.xml", new string[] { "DORBEFEN_Task" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.ProcessForce)]
    internal partial class TaskForm : AbstractFormInitializer
    {
        public TaskForm(Application application) 
            : base(application)
        {
            // Cleared in the constructor, so the flag is already false before InitializeForm runs.
            IsFileDialogDisplayed = false;
        }

        public override void InitializeForm(Form form)
        {
            // Form setup runs in one try: the first failure skips the remaining steps and is both
            // registered and displayed, and the finally block still runs.
            try
            {
                form.Freeze(true);

                // The UDO is created only so that UDFInitializator can add the Task user fields to
                // the form; it is not loaded with data here.
                ITask udo = UdoFactoryClass.CreateDocument(ObjectTypes.Task);
                UDFInitializator.InitializeUserFields(udo, ref form);

                this.SelectFolder(form);
                this.InitializeComboBoxes(form);
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
            finally
            {
                // This runs in finally, so the form becomes visible and is unfrozen even if setup
                // failed part way.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Selects the InsTab folder so the form opens on that tab, then releases the folder, item
        // and Items COM objects in reverse order of acquisition.
        private void SelectFolder(Form form)
        {
            Items formItems = form.Items;
            var formFields = formItems.Item("InsTab");

            Folder tabControl = formFields.Specific as Folder;
            try
            {
                tabControl.Select();
            }
            finally
            {
                Memory.ReleaseComObject(tabControl);
                Memory.ReleaseComObject(formFields);
                Memory.ReleaseComObject(formItems);
            }
        }

        // Sets description-only display on the LangCmb combo box and on the Type, UpdateBy and
        // SrcFollUp matrix columns, then loads valid values into the UpdateBy, MoPriority and
        // MoStatus columns of DORBEFEN_TSK1. The nested finally blocks release the inner COM
        // objects first and the outer Items collection last.
        private void InitializeComboBoxes(Form form)
        {
            Items formItems = form.Items;
            try
            {
                var formFileds = formItems.Item("LangCmb");
                var cmb= formFileds.Specific;
                ComboBox comboBox = cmb;
                try
                {
                    comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(comboBox);
                    Memory.ReleaseComObject(formFileds);
                }

                Item oItem = formItems.Item("DORBEFEN_TSK1");
                // The matrix and its columns are reached through dynamic, so member names such as
                // Columns and ExpandType are resolved at run time rather than checked at compile
                // time.
                dynamic specific = oItem.Specific;
                dynamic columns = specific.Columns;
                dynamic colType = columns.Item("Type");
                dynamic colUpdateBy = columns.Item("UpdateBy");
                dynamic colFollowUp = columns.Item("SrcFollUp");
                try
                {
                    colType.ExpandType = BoExpandType.et_DescriptionOnly;
                    colUpdateBy.ExpandType = BoExpandType.et_DescriptionOnly;
                    colFollowUp.ExpandType = BoExpandType.et_DescriptionOnly;


                    // UpdateBy choices are keyed by user ID and show the user code, so the cell
                    // stores the ID and displays the code.
                    Dictionary<string, string> users = this.GetUsers();
                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TSK1", "UpdateBy", users);


                    Dictionary<string, string> moPriorities = MaintenanceOrderTools.GetMOPriorities();

                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TSK1", "MoPriority", moPriorities);


                    Dictionary<string, string> moStatuses = MaintenanceOrderTools.GetMOStatuses();

                    MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_TSK1", "MoStatus", moStatuses);
                }
                finally
                {
                    Memory.ReleaseComObject(colFollowUp);
                    Memory.ReleaseComObject(colUpdateBy);
                    Memory.ReleaseComObject(colType);
                    Memory.ReleaseComObject(columns);
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(oItem);
                }
            }
            finally
            {
                Memory.ReleaseComObject(formItems);
            }
        }

        /// <summary>
        /// Get access of checkpoints list cells depending on checkpoint type.
        /// </summary>
        /// <param name="form"></param>
        /// <param name="checkpointType"></param>
        private static XElement GetChecklistPropertiesCells(SAPbouiCOM.Form form, CheckpointType checkpointType)
        {
            // Builds the Cells part of a matrix CommonSetting XML, one Cell per access-controlled
            // column, for example <Cell colNum="5" editable="false"/>.
            XElement cells = new XElement("Cells");

            //get inexes of current columns
            dynamic curentChecklistColumnIndexes = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");
            // Column positions are computed from the matrix on the first call for a form and then
            // reused from FormDataHolder under the form's UniqueID.
            if (curentChecklistColumnIndexes == null)
            {
                SetMatrixColumnIndexes(form);
                curentChecklistColumnIndexes = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(form.UniqueID, "curentChecklistColumnIndexes");
            }

            List<string> accessControledColumns = Controls.Checklists.Columns.AccessControledCells;
            List<string> disableAccessCells = new List<string>();
            // Done is disabled for every checkpoint type; the switch only adds further disabled
            // columns.
            disableAccessCells.Add("Done");
            // Trace: Acceptance disables Done, Aspect and PointType; Informative disables Done,
            // MeterType1 and EntryType; the four quantitative types disable all five; any other
            // type disables only Done.
            switch (checkpointType)
            {
                case CheckpointType.ValueIndicationContaining:
                case CheckpointType.FloatValueIndicationContaining:
                case CheckpointType.QuantitativeEngineeringContaining:
                case CheckpointType.CounterReadingContaining:
                    disableAccessCells.Add("MeterType1");
                    disableAccessCells.Add("EntryType");

                    disableAccessCells.Add("Aspect");
                    disableAccessCells.Add("PointType");
                    break;
                case CheckpointType.Acceptance:
                    disableAccessCells.Add("Aspect");
                    disableAccessCells.Add("PointType");
                    break;
                case CheckpointType.Informative:
                    disableAccessCells.Add("MeterType1");
                    disableAccessCells.Add("EntryType");
                    break;
            }

            foreach (string column in accessControledColumns)
            {
                // A column is editable exactly when its name is not in the disable list, so every
                // access-controlled column gets an explicit true or false.
                bool editable = !disableAccessCells.Contains(column);
                // When the cached object is a ColumnIndexes, a column name that is not a matrix
                // column UID makes the dictionary indexer throw KeyNotFoundException.
                cells.Add(new XElement("Cell",
                                        new object[]
                                        {
                                            new XAttribute("colNum", curentChecklistColumnIndexes.Columns[column]),
                                            new XAttribute("editable", editable)
                                        }));
            }

            return cells;
        }

        /// <summary>
        /// Set columns access in checkpoints list depending on type of each checkpoint.
        /// </summary>
        internal static void SetColumnsAccessOnCheckpointListMatrix(SAPbouiCOM.Form form, ITask udo)
        {
            try
            {
                // Nothing is changed unless the form is of this class's FormType and the Task has
                // at least one checklist line.
                if (form.TypeEx == FormType && udo.Checklists.Count > 0)
                {
                    Items formItems = form.Items;
                    Item formFields = formItems.Item("DORBEFEN_TSK1");
                    Matrix mtx = formFields.Specific as Matrix;
                    CommonSetting settings = mtx.CommonSetting;
                    XElement cd = new XElement("CommonSetting");
                    XElement rows = new XElement("Rows");
                    cd.Add(rows);

                    try
                    {
                        form.Freeze(true);
                        // The loop moves the UDO's checklist cursor, so the cursor is left on the
                        // last line afterwards.
                        for (int i = 0; i < udo.Checklists.Count; i++)
                        {
                            udo.Checklists.SetCurrentLine(i);

                            //get enabled/disabled list cells (each checkpoint have own specific columns access - depend on its type)
                            var chechkpointType = udo.Checklists.U_Type;
                            // Rows are numbered from 1, so checklist line i maps to rowNum i + 1;
                            // with three lines the XML holds rows 1, 2 and 3.
                            XElement row = new XElement("Row", new XAttribute("rowNum", i + 1));
                            XElement cells = GetChecklistPropertiesCells(form, chechkpointType);
                            row.Add(cells);
                            rows.Add(row);
                        }
                        // All rows are sent in one UpdateFromXML call, shaped as
                        // CommonSetting/Rows/Row[rowNum]/Cells/Cell[colNum, editable].
                        settings.UpdateFromXML(cd.ToString());
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(settings, mtx, formFields, formItems);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are passed to ExceptionHandler.RegisterError, unlike InitializeForm,
                // which uses RegisterErrorAndDisplay.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        // Stores a ColumnIndexes built from DORBEFEN_TSK1 in FormDataHolder under
        // "curentChecklistColumnIndexes", the same key GetChecklistPropertiesCells reads back.
        private static void SetMatrixColumnIndexes(Form form)
        {
            Items items = form.Items;
            Item oItem = items.Item("DORBEFEN_TSK1");
            dynamic specific = oItem.Specific;
            try
            {
                Controls.Checklists.Columns.ColumnIndexes curentChecklistColumnIndexes = new Controls.Checklists.Columns.ColumnIndexes(specific);
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(form.UniqueID, "curentChecklistColumnIndexes", curentChecklistColumnIndexes);
            }
            finally
            {
                Memory.ReleaseComObject(specific, oItem, items);
            }
        }

        // Reads USERID and USER_CODE from every OUSR row and maps the ID string to the code. An
        // empty result gives an empty dictionary, and a repeated key would make Dictionary.Add
        // throw ArgumentException.
        private Dictionary<string, string> GetUsers()
        {
            var values = new Dictionary<string, string>(1);
            
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OUSR";
            qm.SetSimpleResultFields(new string[] { "USERID", "USER_CODE" });
            
            using (var result = qm.ExecuteSimpleParameters(""))
            {
                var count = result.RecordCount;
                if (count == 0)
                    return values;

                // Each record is read before MoveNext advances the cursor, and the loop runs
                // exactly RecordCount times.
                for (int i = 0; i < count; i++)
                {
                    values.Add(result.Fields.Item("USERID").Value.ToString(),result.Fields.Item("USER_CODE").Value);
                    result.MoveNext();
                }

                return values;
            }
        }

        // Maps Code to Name for every row of OCLT, using the same read loop as GetUsers and
        // returning an empty dictionary when there are no rows.
        private Dictionary<string, string> GetContactTypes()
        {
            var values = new Dictionary<string, string>(1);

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OCLT";
            qm.SetSimpleResultFields(new string[] { "Code", "Name" });

            using (var result = qm.ExecuteSimpleParameters(""))
            {
                var count = result.RecordCount;
                if (count == 0)
                    return values;

                for (int i = 0; i < count; i++)
                {
                    values.Add(result.Fields.Item("Code").Value.ToString(), result.Fields.Item("Name").Value);
                    result.MoveNext();
                }

                return values;
            }
        }

        // Maps Code to Name for every row of OCLS, then adds a translated general entry under
        // "-1".
        private Dictionary<string, string> GetContactSubjects()
        {
            var values = new Dictionary<string, string>(1);

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OCLS";
            qm.SetSimpleResultFields(new string[] { "Code", "Name" });

            using (var result = qm.ExecuteSimpleParameters(""))
            {
                var count = result.RecordCount;
                if (count == 0)
                    return values;

                for (int i = 0; i < count; i++)
                {
                    values.Add(result.Fields.Item("Code").Value.ToString(), result.Fields.Item("Name").Value);
                    result.MoveNext();
                }

                // The check prevents a duplicate-key exception: rows with codes "1" and "2" give
                // three entries, while a row already coded "-1" keeps its own name.
                if (!values.ContainsKey("-1"))
                {
                    values.Add("-1", Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ActivitySubject_General"));
                }

                return values;
            }
        }

		internal partial class Controls
		{
			#region Header

            internal class Header
			{
			}
			#endregion

			#region Instructions
            internal class Instructions
			{
			}
			#endregion

			#region Checklists
            internal partial class Checklists
			{
				#region Columns
                internal partial class Columns
				{

                    /// <summary>
                    /// The order of this list sets the order of the Cell elements in
                    /// GetChecklistPropertiesCells, and only these columns receive editable flags.
                    /// </summary>
                    static Columns()
                    {
                        AccessControledCells = new List<string>()
                        {
                            Sequence, CheckpointCode, CheckpointScope, Type, RequiredEntry, Done, MeterType, Aspect,
                            PointType, Findings, MiCode, FollowUp, MemoFollowUp, Remarks, TemplateMaintenanceOrder
                        };
                    }

        /// <summary>
                        /// Represents collection (dictionary with real indexes) of controls which could be accessed by selective cells.
                        /// </summary>
                        public partial class ColumnIndexes
                        {
                            /// <summary>
                            /// Maps each matrix column UniqueID to its zero-based position in the
                            /// Columns collection; a repeated UniqueID would make Dictionary.Add
                            /// throw.
                            /// </summary>
                            public ColumnIndexes(SAPbouiCOM.Matrix mtx)
                            {
                                SAPbouiCOM.Columns columns = mtx.Columns;
                                int columnsCount = columns.Count;
                                this.Columns = new Dictionary<string, int>();

                                for (int i = 0; i < columnsCount; i++)
                                {
                                    string columnUID = columns.Item(i).UniqueID;
                                    this.Columns.Add(columnUID, i);
                                }
                            }
                        }
                }
				#endregion
			}
			#endregion

            #region Remarks
            internal class Remarks
            {
            }
            #endregion

            #region Attachments

            internal class Attachments
            {
                #region Columns
                internal class Columns
                {
                }
                #endregion
            }
            #endregion
        }

		// DataSources and its nested classes declare no members.
		internal class DataSources
		{
			internal class UserDataSources
			{
				#region Header
				internal class Header
				{
				}
				#endregion

				#region Checklists
				internal class Checklists
				{
				}
				#endregion

				#region Activities
				internal class Activities
				{
				}
				#endregion

				#region Documents
				internal class Documents
				{
				}
				#endregion
			}
		}

		// ChooseFromLists and its nested classes declare no members.
		internal class ChooseFromLists
		{
			#region Header
			internal class Header
			{
			}
			#endregion

			#region Checkpoints
			internal class Checkpoints
			{
			}
			#endregion
		}

        // ContextMenu declares no members.
        internal class ContextMenu
        {
        }
	}

}
