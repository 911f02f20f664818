/*
 * Sets up the maintenance order form in the SAP Business One UI when it opens. InitializeForm
 * freezes the form, binds user-defined fields from an empty maintenance order document and sets
 * the report type. It then runs the helpers in a fixed order: series and document number, the
 * selected tab, combo box valid values, the created-by default and finally resizing. Each helper
 * fetches the COM objects it needs from the form, works on them and releases them in a finally
 * block. The nested classes group names for the form's controls, data sources and choose-from
 * lists, and the checklist Columns classes also build a list of access-controlled cells and a map
 * from column ID to index.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder;
using CylaLia.ProcessForce.API.Queries.PlantMaintenance;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrdersRegister;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Logging;
using PostSharp.Patterns.Diagnostics;
using IForm = SAPbouiCOM.IForm;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintenanceOrder
{
    [LoadForm("DORBEFEN_MainOrd", @"UI/Forms/Custom/PlantMaintenance/MaintenanceOrder/MaintenanceOrderForm.xml", new[] { "DORBEFEN_MainOrd" }, RequiredLicenceType.StandardEdition, RequiredLicenceType.EnterpriseEditionPlantMaintenance)]
    internal partial class MaintenanceOrderForm : AbstractFormInitializer
    {
        // Clears IsFileDialogDisplayed when each form initializer is built; InitializeForm does
        // all the form setup.
        public MaintenanceOrderForm(SAPbouiCOM.Application application) : base(application)
        {
            IsFileDialogDisplayed = false;
        }

        // Called with the SAP form object. Setup steps run inside try so that any failure is
        // reported to the user, and the finally block still shows and unfreezes the form.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
            try
            {
                // Freezing batches all the combo box, data source and resize changes below into
                // one redraw; the finally block releases the freeze.
                form.Freeze(true);
                form.EnableMenu("1283", false);
                // Creates an empty maintenance order through the UDO factory only so that
                // UDFInitializator can read its user fields and place them on the form. The cast
                // uses as, so a document of another type arrives there as null.
                var mo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MaintenanceOrder) as IMaintenanceOrder;
                UDFInitializator.InitializeUserFields(mo, ref form);
                // Looks up the report type from the form's TypeEx under the "ProcessForce" key and
                // assigns it to the form.
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                this.SetSeriesComboBox(form);
                this.SelectFolder(form);
                this.SetComboBoxes(form);
                // Runs after SetComboBoxes, so CrByCmb already holds the employee list when
                // U_CreatedBy is written to the header data source.
                this.SetCreatedByComboBox(form);
                // Resizing comes last so it acts on the fully populated form, scaling from the
                // width and height of the form's XML layout.
                FormResizer.ResizeFormOnInitialize(form, FormType, this.originalXmlWidth, this.originalXmlHeight);
            }
            catch (Exception ex)
            {
                // Reports the message through the shared exception handler, which also receives
                // the exception. The form is still shown by the finally block, even if setup
                // stopped partway.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Making the form visible here, not at the end of try, keeps a failed setup from
                // leaving an invisible form open.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }

        // Fills the series combo with series valid for add mode and writes the default series and
        // its next number into row 0 of the @DORBEFEN_OMTR header data source. All COM objects are
        // fetched up front so the finally block can release them.
        private void SetSeriesComboBox(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = null;
            SAPbouiCOM.Item item = null;
            SAPbouiCOM.ComboBox cb = null;
            SAPbouiCOM.ValidValues validValues = null;
            SAPbouiCOM.DataSource ds = null;
            SAPbouiCOM.DBDataSources dbds = null;
            SAPbouiCOM.DBDataSource dbd = null;
            items = form.Items;
            item = items.Item("SeriesCmb");
            cb = item.Specific as SAPbouiCOM.ComboBox;
            validValues = cb.ValidValues;
            ds = form.DataSources;
            dbds = ds.DBDataSources;
            dbd = dbds.Item("@DORBEFEN_OMTR");
            try
            {
                // sf_Add loads only the series offered when a new document is created, keyed by
                // the "DORBEFEN_MainOrd" object type.
                validValues.LoadSeries("DORBEFEN_MainOrd", BoSeriesMode.sf_Add);
                cb.ExpandType = BoExpandType.et_DescriptionOnly;
                int nextNumber = 0;
                // The helper returns the default series ID and writes that series' next document
                // number through the ref parameter, which starts at 0.
                int defaultSeries = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), "DORBEFEN_MainOrd", ref nextNumber);
                // Both values are written to row 0 as strings, so the combo and the document
                // number field show the default series and its number as soon as the form opens.
                dbd.SetValue("Series", 0, defaultSeries.ToString());
                dbd.SetValue("DocNum", 0, nextNumber.ToString());
            }
            finally
            {
                // Releases proceed in the reverse order of acquisition, from the data source back
                // to the Items collection.
                Memory.ReleaseComObject(dbd);
                Memory.ReleaseComObject(dbds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(cb);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        // Defaults the header's U_CreatedBy field to the current employee's ID, taken from the
        // plant maintenance queries.
        private void SetCreatedByComboBox(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("CrByCmb");
            var cb = item.Specific as SAPbouiCOM.ComboBox;
            var validValues = cb.ValidValues;
            var ds = form.DataSources;
            var dbds = ds.DBDataSources;
            var dbd = dbds.Item("@DORBEFEN_OMTR");
            try
            {

                // Writes to row 0 of @DORBEFEN_OMTR, the same header data source that
                // SetSeriesComboBox fills.
                dbd.SetValue("U_CreatedBy", 0, new PlantMaintenanceBaseQueries().GetCurrentEmployeeId());
            }
            finally
            {
                Memory.ReleaseComObject(dbd);
                Memory.ReleaseComObject(dbds);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(validValues);
                Memory.ReleaseComObject(cb);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }

        }

        // Selects the "DetTab" folder so the form opens on that tab; the folder, item and Items
        // COM objects are released afterwards.
        private void SelectFolder(SAPbouiCOM.Form form)
        {
            var items = form.Items;
            var item = items.Item("DetTab");
            var folder = item.Specific as SAPbouiCOM.Folder;
            try
            {
                folder.Select();
            }
            finally
            {
                Memory.ReleaseComObject(folder);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Initialize comboboxes on form
        /// </summary>
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            // Only the Items collection is held here; the MaintenanceOrderTools helpers take it or
            // the form and resolve items and matrix columns by ID themselves.
            var items = form.Items;
            try
            {
                // The employee list is fetched once and shared by the four employee combos
                // (created by, reported by, assigned by, assigned to).
                var employees = MaintenanceOrderTools.GetEmployees(true);
                MaintenanceOrderTools.LoadValidValues(items, "CrByCmb", employees);
                MaintenanceOrderTools.LoadValidValues(items, "RpByCmb", employees);
                MaintenanceOrderTools.LoadValidValues(items, "AsgByCmb", employees);
                MaintenanceOrderTools.LoadValidValues(items, "AsgToCmb", employees);
                
                // The same status list feeds the header status combo and the MOStatus column of
                // both the CheckMtx and RouteCheck matrices, so all three offer identical values.
                var statuses = MaintenanceOrderTools.GetMOStatuses();
                MaintenanceOrderTools.LoadValidValues(items, "MoStsCmb", statuses);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CheckMtx", "MOStatus", statuses);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "RouteCheck", "MOStatus", statuses);

                // Priorities are loaded into the header combo and into the priority columns of
                // three matrices from a single query result.
                var priorities = MaintenanceOrderTools.GetMOPriorities();
                MaintenanceOrderTools.LoadValidValues(items, "MoPrioCmb", priorities);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CheckMtx", "MOPriority", priorities);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MTR8", "Priority", priorities);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "RouteCheck", "MOPriority", priorities);

                // Order types go to the header type combo and to the MOType column of the
                // DORBEFEN_MTR8 matrix.
                var types = MaintenanceOrderTools.GetMOTypes();
                MaintenanceOrderTools.LoadValidValues(items, "MoTypeCmb", types);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MTR8", "MOType", types);

                // Issue types have no header combo; they fill only the IssueType column in the
                // four material and tool matrices.
                var issueTypes = MaintenanceOrderTools.GetIssueTypes();
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MTR3", "IssueType", issueTypes);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "DORBEFEN_MTR4", "IssueType", issueTypes);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CurrMat", "IssueType", issueTypes);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CurrTools", "IssueType", issueTypes);
                
                 // The keys are converted with ToString so the dictionary has string keys for
                 // LoadValidValues. Two source keys with the same text would make ToDictionary
                 // throw.
                 var unitsOfMeasure = MaintainableItemForm.GetUnitsOfMeasure()
                    .ToDictionary(x => x.Key.ToString(), x => x.Value);
                MaintenanceOrderTools.LoadValidValues(items, "PmSchUoCmb", unitsOfMeasure);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CheckMtx", "UoM", unitsOfMeasure);
                MaintenanceOrderTools.LoadValidValuesToColumnComboBox(form, "CheckMtx", "MeterUnit", unitsOfMeasure);

                // DescriptionOnly makes each combo show the description of the selected value
                // rather than its code. CheckMtx gets more columns set this way than RouteCheck.
                MaintenanceOrderTools.SetComboBoxExpandType(items, "PmSchTyCmb", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandType(items, "PmSchUoCmb", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandType(items, "PmSchTrCmb", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandType(items, "RTempMoCmb", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "MOStatus", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "RouteCheck", "MOStatus", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "MOPriority", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "RouteCheck", "MOPriority", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "Type", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "RouteCheck", "Type", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "EntryType", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "RouteCheck", "EntryType", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "MRStatus", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "InspStatus", BoExpandType.et_DescriptionOnly);
                MaintenanceOrderTools.SetComboBoxExpandTypeToColumn(form, "CheckMtx", "ConfRating", BoExpandType.et_DescriptionOnly);

                // Activities matrix columns are set up last, using the same Items collection
                // before it is released below.
                this.SetActivitiesMatrix(items);
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }

        // Configures the DORBEFEN_MTR6 matrix columns: all four get DescriptionOnly display, and
        // the contact type and contact subject columns get valid values read from the database.
        // The Priority and ActionType columns get display mode only.
        private void SetActivitiesMatrix(SAPbouiCOM.Items items)
        {
            var item = items.Item("DORBEFEN_MTR6");
            // The item's Specific is handled as dynamic, so Columns, Item and ValidValues are
            // resolved late-bound at run time; a missing column ID fails only when it is reached.
            dynamic specific = item.Specific;
            var cols = specific.Columns;
            dynamic cType = cols.Item("ActionType");
            dynamic cTp = cols.Item("ContactTp");
            dynamic cTpValidValues = cTp.ValidValues;
            dynamic cSb = cols.Item("ContactSb");
            dynamic cSbValidValues = cSb.ValidValues;
            dynamic cPrio = cols.Item("Priority");
            try
            {
                cType.ExpandType = BoExpandType.et_DescriptionOnly;
                cTp.ExpandType = BoExpandType.et_DescriptionOnly;
                cSb.ExpandType = BoExpandType.et_DescriptionOnly;
                cPrio.ExpandType = BoExpandType.et_DescriptionOnly;
               

                // Each contact type code becomes a valid value whose description is its name; the
                // order follows the recordset.
                foreach (KeyValuePair<string, string> item1 in GetContactTypes())
                {
                    cTpValidValues.Add(item1.Key, item1.Value);
                }
                
                // Subjects come from GetContactSubjects, which also supplies the "-1" general
                // entry.
                foreach (KeyValuePair<string, string> item1 in GetContactSubjects())
                {
                    cSbValidValues.Add(item1.Key, item1.Value);
                }

            }
            finally
            {
                Memory.ReleaseComObject(cPrio);
                Memory.ReleaseComObject(cSbValidValues);
                Memory.ReleaseComObject(cSb);
                Memory.ReleaseComObject(cTpValidValues);
                Memory.ReleaseComObject(cTp);
                Memory.ReleaseComObject(cType);
                Memory.ReleaseComObject(cols);
                Memory.ReleaseComObject(specific);
                Memory.ReleaseComObject(item);
            }
        }

        // Reads every Code and Name pair from the OCLT table into a dictionary keyed by code. An
        // empty table yields an empty dictionary.
        private Dictionary<string, string> GetContactTypes()
        {
            // The capacity of 1 is only the initial size; the dictionary grows as rows are added.
            var contactTypes = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OCLT";
            qm.SetSimpleResultFields("Code", "Name");

            // The recordset is disposed by using, including on the early return for an empty
            // result.
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty))
            {
                int count = rs.RecordCount;
                // With no rows, the empty dictionary is returned without touching the field
                // collection.
                if (count == 0)
                    return contactTypes;

                for (int i = 0; i < count; i++)
                {
                    // Code is converted to string for the key. Dictionary.Add throws if two rows
                    // share a code, so codes must be unique in the table. MoveNext advances after
                    // each row is read, so the count-bounded loop visits every row once.
                    contactTypes.Add(rs.Fields.Item("Code").Value.ToString(), rs.Fields.Item("Name").Value);
                    rs.MoveNext();
                }
                return contactTypes;
            }
        }

        private Dictionary<string, string> GetContactSubjects()
        {

            // Works like GetContactTypes over the OCLS table, plus a fallback "-1" subject.
            var contactSubjects = new Dictionary<string, string>(1);
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "OCLS";
            qm.SetSimpleResultFields("Code", "Name");

            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty))
            {
                int count = rs.RecordCount;
                // An empty table returns here, so in that case the "-1" entry is not added either.
                if (count == 0)
                    return contactSubjects;

                for (int i = 0; i < count; i++)
                {
                    contactSubjects.Add(rs.Fields.Item("Code").Value.ToString(), rs.Fields.Item("Name").Value);
                    rs.MoveNext();
                }

                // The "-1" general subject, with a translated name, is appended only when no row
                // already uses code "-1". For example, rows "1" and "2" produce three entries, the
                // last being "-1".
                if (!contactSubjects.ContainsKey("-1"))
                {
                    contactSubjects.Add("-1",
                        Translation.GetTranslatedMessage("DORBEFEN_ActivitySubject_General"));
                }

                return contactSubjects;
            }
        }

        internal partial class Controls
        {
            /// <summary>
            /// Has no members; serves only as a nesting scope in the Controls hierarchy, as do the
            /// other empty classes below.
            /// </summary>
            internal class Header
            {
            }

            internal class Details
            {
            }

            internal partial class TasksChecklist
            {
                internal class Tasks
                {
                    internal class Columns
                    {
                    }
                }

                internal class Checklist
                {
                    internal class Columns
                    {
                    }
                }

                internal partial class CurrentChecklist
                {
                    internal partial class Columns
                    {
                        /// <summary>
                        /// The static constructor runs once, before the first use of this Columns
                        /// class, and fills AccessControledCells from the column name members.
                        /// </summary>
                        static Columns()
                        {
                            // Eleven column names are listed for the current checklist on the task
                            // checklist tab; the Route variant below uses a different set.
                            AccessControledCells = new List<string>()
                            {
                                Sequence,
                                CheckCode,
                                CheckScope,
                                RequiredEntry,
                                MeterType,
                                AspectPoint,
                                MethodCode,
                                Condition,
                                Findings,
                                MiCode,
                                TemplateMaintenanceOrder
                            };
                        }

                        public partial class ColumnIndexes
                        {
                            /// <summary>
                            /// Builds a map from each matrix column's UniqueID to its zero-based
                            /// position, so cells can be addressed by index. For example, columns
                            /// "A", "B", "C" give A→0, B→1, C→2.
                            /// </summary>
                            public ColumnIndexes(SAPbouiCOM.Matrix mtx)
                            {
                                // A new map is built on each construction, so it reflects the
                                // matrix's column order at that moment.
                                this.Columns = new Dictionary<string, int>();
                                var matrixColumns = mtx.Columns;
                                int count = matrixColumns.Count;
                                for (int i = 0; i < count; i++)
                                {
                                    string uniqueId = matrixColumns.Item(i).UniqueID;
                                    // Add throws if two columns share a UniqueID; a matrix with no
                                    // columns gives an empty map.
                                    this.Columns.Add(uniqueId, i);
                                }
                            }
                        }
                    }
                }
            }

            internal partial class Route
            {
                internal partial class TasksChecklist
                {
                    internal class MaintenanceOrders
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class Tasks
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class Checklist
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class CurrentTasks
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal partial class CurrentChecklist
                    {
                        internal partial class Columns
                        {
                            /// <summary>
                            /// Also runs once per type; this list belongs to the Route tab's
                            /// current checklist and is separate from the one above.
                            /// </summary>
                            static Columns()
                            {
                                // Thirteen names: this set adds Done, Aspect, PointType and
                                // FollowUp and omits MethodCode and Condition compared with the
                                // non-route checklist.
                                AccessControledCells = new List<string>()
                                {
                                    Sequence,
                                    CheckCode,
                                    CheckScope,
                                    RequiredEntry,
                                    Done,
                                    MeterType,
                                    Aspect,
                                    PointType,
                                    AspectPoint,
                                    Findings,
                                    MiCode,
                                    FollowUp,
                                    TemplateMaintenanceOrder
                                };
                            }

                            public partial class ColumnIndexes
                            {
                                /// <summary>
                                /// Same column-ID-to-position mapping as the non-route
                                /// ColumnIndexes, built from the matrix passed in.
                                /// </summary>
                                public ColumnIndexes(SAPbouiCOM.Matrix mtx)
                                {
                                    this.Columns = new Dictionary<string, int>();
                                    var matrixColumns = mtx.Columns;
                                    int count = matrixColumns.Count;
                                    for (int i = 0; i < count; i++)
                                    {
                                        string uniqueId = matrixColumns.Item(i).UniqueID;
                                        this.Columns.Add(uniqueId, i);
                                    }
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Groups material list names for the Route tab into database materials and current
                /// material, each with its own Columns scope.
                /// </summary>
                internal class Materials
                {
                    internal class DbMaterials
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class CurrentMaterial
                    {
                        internal class Columns
                        {
                        }
                    }
                }

                internal class Tools
                {
                    internal class DbTools
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class CurrentTools
                    {
                        internal class Columns
                        {
                        }
                    }
                }
            }

            internal class MaterialList
            {
                internal class Columns
                {
                }
            }

            internal class Tools
            {
                internal class Columns
                {
                }
            }

            internal class ClosingDetails
            {
            }

            internal class Activities
            {
                internal class Columns
                {
                }
            }

            internal class Documents
            {
                internal class Columns
                {
                }
            }

            internal class Remarks
            {
            }

            internal class Attachments
            {
                internal class Columns
                {
                }
            }
        }

        // Groups names for the form's data tables and user data sources by tab, with Route having
        // its own nested set.
        internal class DataSources
        {
            internal class DataTables
            {
                internal class CurrentChecklist
                {
                    internal class Columns
                    {
                    }
                }

                internal class Route
                {
                    internal class CurrentTasks
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class CurrentChecklist
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class CurrentMaterials
                    {
                        internal class Columns
                        {
                        }
                    }

                    internal class CurrentTools
                    {
                        internal class Columns
                        {
                        }
                    }
                }
            }

            internal class UserDataSources
            {
                internal class Header
                {
                }

                internal class TasksChecklist
                {
                    internal class Tasks
                    {
                    }

                    internal class Checklist
                    {
                    }
                }

                internal class MaterialList
                {
                }

                internal class Tools
                {
                }

                internal class Activities
                {
                }

                internal class Documents
                {
                }

                internal class Attachments
                {
                }

                internal class Route
                {
                    internal class MaintenanceOrders
                    {
                    }

                    internal class Tasks
                    {
                    }

                    internal class Checklist
                    {
                    }

                    internal class Materials
                    {
                    }

                    internal class Tools
                    {
                    }
                }
            }
        }

        // Nesting scopes for choose-from-list names, split by tab in the same way as Controls and
        // DataSources.
        internal class ChooseFromLists
        {
            internal class Header
            {
            }

            internal class Details
            {
            }

            internal class TasksChecklist
            {
                internal class Tasks
                {
                }

                internal class Checklists
                {
                }
            }

            internal class Route
            {
                internal class MaintenanceOrders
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

            internal class MaterialList
            {
            }

            internal class Materials
            {
            }

            internal class Tools
            {
            }

            internal class ClosingDetails
            {
            }

            internal class Activities
            {
            }
        }

        // Holds no members here; provides the scope for the form's context menu names.
        internal class ContextMenu
        {
        }
    }
}
