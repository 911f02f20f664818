/*
 * Builds the Maintainable Item form after its XML layout is loaded: it creates a Maintainable Item
 * document to set up user-defined fields, sets the report type, opens the details tab, and fills
 * combo boxes and matrix columns with choices read from the company database or fixed in code.
 * InitializeForm drives the sequence; the Get* helpers each run one simple query through
 * QueryManager and return a code-to-text dictionary, which the fill methods pass to
 * ValidValues.Add. Every COM object taken from the form (items, specifics, columns, valid-value
 * lists) is released in a finally block, innermost first. The nested Controls class holds the UIDs
 * of form items and matrix columns that these lookups use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Base;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;

using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintainableItem;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;


namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.MaintainableItem
{
    [LoadForm("DORBEFEN_MainItem", "UI/Forms/Custom/PlantMaintenance/MaintainableItem/MaintainableItemForm.xml", new string[] { "DORBEFEN_MainItem" }, RequiredLicenceType.PlantMaintenance, RequiredLicenceType.PlantMaintenance)]
    partial class MaintainableItemForm : AbstractFormInitializer
    {
        
        // Sets IsFileDialogDisplayed to false for this form; the base class receives the
        // application handle.
        public MaintainableItemForm(SAPbouiCOM.Application application)
            : base(application)
        {
            IsFileDialogDisplayed = false;
        }
        // The form stays frozen while it is filled, and the finally block always shows and
        // unfreezes it, even if a step throws. Any exception is reported through ExceptionHandler
        // and not rethrown, so the form can open partly filled. The resize runs last, after every
        // combo and column has been set.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // The document is created with an empty first argument only to drive
                // InitializeUserFields, which receives the form by ref.
                IMaintainableItem document = UdoFactoryClass.CreateDocument("", ObjectTypes.MaintainableItem);
                UDFInitializator.InitializeUserFields(document, ref form);
                form.ReportType = ReportTypeTools.GetReportType(string.Empty, form.TypeEx, "ProcessForce");
                SelectFolder(form);
                InitializeComboBoxes(form);
                InitializeMeterUnits(form);
                FormResizer.ResizeFormOnInitialize(form, this.FormType, originalXmlWidth, originalXmlHeight);


            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, errorGetFromResource: true, exception: e);
            }
            finally
            {
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }
        #region Methods
        // Opens the MiDetTab folder so the form first shows that tab. The folder, its item and the
        // Items collection are released in the finally block even if Select throws.
        private void SelectFolder(Form form)
        {
            Items items = form.Items;
            Item item = items.Item(Controls.MiDetails.ItemUID);
            Folder fol = item.Specific as Folder;
            try
            {
                fol.Select();
            }
            finally
            {
                Memory.ReleaseComObject(fol);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);
            }
        }
        // Fills the header combos and several matrix columns, and switches them to show
        // descriptions only. Each control is handled in its own try/finally, so its COM wrappers
        // are released before the next control is fetched; the shared Items collection is released
        // only at the end.
        private void InitializeComboBoxes(Form form)
        {
            Items items = form.Items;
            try
            {
                Item item;
                ComboBox cmb;
                ValidValues validValues;
                item = items.Item(Controls.Header.BPL);
                cmb = item.Specific;
                validValues = cmb.ValidValues;
                try
                {
                    // Branch ids are int keys, so they are turned into strings for the combo; the
                    // shown text comes from GetBranches, sorted by display text.
                    var branches = GetBranches();
                    foreach (var branch in branches)
                        validValues.Add(branch.Key.ToString(), branch.Value);
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }
               

                // The employee list is queried once and used for both the assigned-by and
                // assigned-to combos.
                Dictionary<string, string> employees = GetEmployees();

                item = items.Item(Controls.Header.AsgById);
                cmb = item.Specific;
                validValues = cmb.ValidValues;
                try
                {
                    foreach (var employee in employees)
                        validValues.Add(employee.Key.ToString(), employee.Value);
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;

                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }
              
                item = items.Item(Controls.Header.AsgToId);
                cmb = item.Specific;
                validValues = cmb.ValidValues;
                try
                {
                    foreach (var employee in employees)
                        validValues.Add(employee.Key.ToString(), employee.Value);
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }
                
                // The entry type column of the effective meters matrix gets two fixed codes: R for
                // a reading and D for a difference. No database lookup is involved.
                item = items.Item(Controls.EffectiveMeters.MainGridUID);
                Matrix mtx = item.Specific as Matrix;
                SAPbouiCOM.Columns cols = mtx.Columns;
                SAPbouiCOM.Column col;
                col = cols.Item(Controls.EffectiveMeters.Columns.EntryType);
                validValues = col.ValidValues;
                try
                {
                    validValues.Add("R", "Reading");
                    validValues.Add("D", "Difference");
                    col.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(col);
                    Memory.ReleaseComObject(cols);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(item);
                }
                item = items.Item(Controls.Header.DepartmentCtrl);
                cmb = item.Specific;
                validValues = cmb.ValidValues;
                try
                {
                    foreach (var department in GetDepartments())
                        validValues.Add(department.Key.ToString(), department.Value);
                    cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(cmb);
                    Memory.ReleaseComObject(item);
                }
                // In the activities matrix all four columns show descriptions only, but only the
                // contact type and subject columns are filled here. No values are added to the
                // activity type and priority columns in this method.
                item = items.Item(Controls.Activities.MainGridUID);
                Matrix mtxActivities = item.Specific;
                cols = mtxActivities.Columns;
                Column columnActivityTypeID = cols.Item(Controls.Activities.Columns.ActivityTypeId);
                Column columnContactType = cols.Item(Controls.Activities.Columns.ContactType);
                ValidValues contactTypeValidValues = columnContactType.ValidValues;
                Column columnSubjectCode = cols.Item(Controls.Activities.Columns.SubjectCode);
                ValidValues subjectValidValues = columnSubjectCode.ValidValues;
                Column columnPriority = cols.Item(Controls.Activities.Columns.Priority);
                try
                {
                    columnActivityTypeID.ExpandType = BoExpandType.et_DescriptionOnly;
                    columnContactType.ExpandType = BoExpandType.et_DescriptionOnly;
                    columnSubjectCode.ExpandType = BoExpandType.et_DescriptionOnly;
                    columnPriority.ExpandType = BoExpandType.et_DescriptionOnly;

                    foreach (var contactType in GetContactTypes())
                        contactTypeValidValues.Add(contactType.Key, contactType.Value);
                    // The subject list from GetContactSubjects always includes the code -1.
                    foreach (var contactSubject in GetContactSubjects())
                        subjectValidValues.Add(contactSubject.Key, contactSubject.Value);

                }
                finally
                {
                    Memory.ReleaseComObject(columnPriority);
                    Memory.ReleaseComObject(subjectValidValues);
                    Memory.ReleaseComObject(columnSubjectCode);
                    Memory.ReleaseComObject(contactTypeValidValues);
                    Memory.ReleaseComObject(columnContactType);
                    Memory.ReleaseComObject(columnActivityTypeID);
                    Memory.ReleaseComObject(cols);
                    Memory.ReleaseComObject(mtxActivities);
                    Memory.ReleaseComObject(item);
                }
               
                // For these header and remarks combos only ExpandType is set. No values are added
                // to them in this method.
                var EnumerationCodeValues = new List<string>(new string[] { Controls.Header.TypeCtrl, Controls.Header.StatusCtrl,
                    Controls.Header.PriorityCtrl, Controls.Header.ResourceTypeCtrl, Controls.Header.RevisionCodeCtrl, Controls.Remarks.ItemTypeCtrl,Controls.Remarks.OccurrenceCtrl});
                foreach (var enumerationCode in EnumerationCodeValues)
                {
                    item = items.Item(enumerationCode);
                    cmb = item.Specific;
                    try
                    {
                        cmb.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cmb);
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }
      
        // Reads BPLId, BPLName and BPLFrName from OBPL and maps each id to "name (foreign name)".
        // For example, a row with BPLName North and BPLFrName Nord gives "North (Nord)". An empty
        // result returns the empty dictionary at once; the using block still disposes the
        // recordset.
        private Dictionary<int, string> GetBranches()
        {
            QueryManager qryMgr = new QueryManager();
            qryMgr.SimpleTableName = "OBPL";
            qryMgr.SetSimpleResultFields("BPLId", "BPLName", "BPLFrName");
            Dictionary<int, string> result = new Dictionary<int, string>(1);
            using (CTRecordset rst = qryMgr.ExecuteSimpleParameters())
            {
                int size = rst.RecordCount;
                if (size == 0)
                    return result;
                for (int i = 0; i < size; ++i)
                {
                    // BPLId is dynamic, so Add binds at run time. The value must convert to int
                    // for the Dictionary<int, string> key, and a repeated id would make Add throw.
                    dynamic BPLId = rst.Fields.Item("BPLId").Value;
                    string BPLName = $"{rst.Fields.Item("BPLName").Value.ToString()} ({rst.Fields.Item("BPLFrName").Value.ToString()})";
                    result.Add(BPLId, BPLName);
                    rst.MoveNext();
                }
                // The dictionary is rebuilt from the pairs in ascending order of display text, so
                // callers that enumerate it add branches in name order.
                result = result.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
                return result;
            }
        }
        // Maps empID from OHEM, as a string, to "firstName lastName" joined by one space. The
        // result is kept in recordset order, not sorted. A repeated empID would make Add throw.
        private Dictionary<string, string> GetEmployees()
        {
            QueryManager qryMgr = new QueryManager();
            qryMgr.SimpleTableName = "OHEM";
            qryMgr.SetSimpleResultFields("empID", "firstName", "lastName");
            using (CTRecordset rst = qryMgr.ExecuteSimpleParameters())
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                int size = rst.RecordCount;
                if (size == 0)
                    return result;
                for (int i = 0; i < size; ++i)
                {
                    string employeeId=rst.Fields.Item("empID").Value.ToString();
                    string employeeDescription = $"{rst.Fields.Item("firstName").Value} {rst.Fields.Item("lastName").Value}";
                   result.Add(employeeId, employeeDescription);
                    rst.MoveNext();
                }
                return result;
            }
        }
        // Public and static so the static InitializeMeterUnits can call it. Maps UomEntry from
        // OUOM to "code (name)"; for example, code KG with name Kilogram gives "KG (Kilogram)".
        // The result is sorted by that text in the same way as GetBranches.
        public static Dictionary<int, string> GetUnitsOfMeasure()
        {
            QueryManager qryMgr = new QueryManager();
            qryMgr.SimpleTableName = "OUOM";
            qryMgr.SetSimpleResultFields("UomEntry", "UomCode", "UomName");
            Dictionary<int, string> result = new Dictionary<int, string>(1);
            using (CTRecordset rst = qryMgr.ExecuteSimpleParameters())
            {
                int size = rst.RecordCount;
                if (size == 0)
                    return result;
                for (int i = 0; i < size; ++i)
                {
                    // UomEntry is read as dynamic and used as an int key, so it must convert to
                    // int at run time.
                    dynamic uomEntry = rst.Fields.Item("UomEntry").Value;
                    string uomCode = rst.Fields.Item("UomCode").Value.ToString();
                    string uomName = rst.Fields.Item("UomName").Value.ToString();
                    string uomFullName = $"{uomCode} ({uomName})";
                    result.Add(uomEntry, uomFullName);
                    rst.MoveNext();
                }
                result = result.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
            }
            return result;
        }
        // Maps Code from OUDP to "Name (Remarks)" and sorts by that text. An empty Remarks still
        // gives the parentheses, for example "Maintenance ()". Code must convert to int because
        // the dictionary key is int.
        private Dictionary<int, string> GetDepartments()
        {
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "OUDP";
            queryManager.SetSimpleResultFields("Code", "Name", "Remarks");
            Dictionary<int, string> result = new Dictionary<int, string>(1);
            using (CTRecordset resultFromDatabase = queryManager.ExecuteSimpleParameters())
            {
                int size = resultFromDatabase.RecordCount;
                if (size == 0)
                    return result;
                for (int i = 0; i < size; ++i)
                {
                    dynamic code = resultFromDatabase.Fields.Item("Code").Value;
                    string name = resultFromDatabase.Fields.Item("Name").Value.ToString();
                    string remarks = resultFromDatabase.Fields.Item("Remarks").Value.ToString();
                    string val = $"{name} ({remarks})";
                    result.Add(code, val);
                    resultFromDatabase.MoveNext();
                }
                result = result.OrderBy(x => x.Value).ToDictionary(x => x.Key, x => x.Value);
            }
            return result;
        }
        // Maps Code from OCLT, converted to a string, to Name. The Name value goes into
        // Dictionary<string, string> unconverted, so it must already be a string at run time.
        private Dictionary<string, string> GetContactTypes()
        {
            Dictionary<string, string> result = new Dictionary<string, string>(1);
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "OCLT";
            queryManager.SetSimpleResultFields("Code", "Name");
            using (var resultFromDatabase = queryManager.ExecuteSimpleParameters())
            {
                int size = resultFromDatabase.RecordCount;
                if (size == 0)
                    return result;
                for (int i = 0; i < size; ++i)
                {
                    result.Add(resultFromDatabase.Fields.Item("Code").Value.ToString(), resultFromDatabase.Fields.Item("Name").Value);
                    resultFromDatabase.MoveNext();
                }
                return result;
            }
        }
        // Reads Code and Name from OCLS like GetContactTypes, then adds a general subject under
        // code -1 if no row uses that code. The entry holds the translated
        // DORBEFEN_ActivitySubject_General message, so the subject column always has at least one
        // choice, even when OCLS is empty.
        private Dictionary<string, string> GetContactSubjects()
        {
            Dictionary<string, string> result = new Dictionary<string, string>(1);
            QueryManager queryManager = new QueryManager();
            queryManager.SimpleTableName = "OCLS";
            queryManager.SetSimpleResultFields("Code", "Name");
            using (var resultFromDatabase = queryManager.ExecuteSimpleParameters())
            {
                int size = resultFromDatabase.RecordCount;
                if (size == 0)
                    return result;
                for (int i = 0; i < size; ++i)
                {
                    result.Add(resultFromDatabase.Fields.Item("Code").Value.ToString(), resultFromDatabase.Fields.Item("Name").Value);
                    resultFromDatabase.MoveNext();
                }
                if (!result.ContainsKey("-1"))
                    result.Add("-1", Translation.GetTranslatedMessage("DORBEFEN_ActivitySubject_General"));
                return result;
            }
        }
        // Runs the units-of-measure query once and puts the same list into four places: the header
        // meter unit combo, the effective meters MeterUnit column, and the UoM columns of the
        // aspects and aspect points matrices. Being internal static, it uses no instance state and
        // takes everything from the form passed in.
        internal static void InitializeMeterUnits(Form form)
        {
            Dictionary<int, string> units = GetUnitsOfMeasure();
            SAPbouiCOM.Items items = form.Items;
            try
            {
                SAPbouiCOM.Item item;
                dynamic specific;
                SAPbouiCOM.Column column;
                SAPbouiCOM.ValidValues validValues;
                item = items.Item(Controls.Header.MeterUnitCtrl);
                specific = item.Specific;
                // The header specific is dynamic, so ValidValues and ExpandType bind at run time;
                // the cast expects a ValidValues collection.
                validValues = specific.ValidValues as ValidValues;
                try
                {
                    foreach (var tmpUnit in units)
                    {
                        // Any exception from a single Add is discarded and the loop goes on with
                        // the next unit, so one rejected value does not stop the rest of the list.
                        // The same pattern is used for each target below.
                        try
                        {
                            validValues.Add(tmpUnit.Key.ToString(), tmpUnit.Value);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    specific.ExpandType = BoExpandType.et_DescriptionOnly;
                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(specific);
                    Memory.ReleaseComObject(item);
                }
                
                item = items.Item(Controls.EffectiveMeters.MainGridUID);
                Matrix mtx = item.Specific as Matrix;
                SAPbouiCOM.Columns cols = mtx.Columns;
                column = cols.Item(Controls.EffectiveMeters.Columns.MeterUnit);
                validValues = column.ValidValues;
                try
                {
                    foreach (var tmpUnit in units)
                    {
                        try
                        {
                            validValues.Add(tmpUnit.Key.ToString(), tmpUnit.Value);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    column.ExpandType = BoExpandType.et_DescriptionOnly;

                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(cols);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(item);
                }
                 
                // The aspects and aspect points matrices are each looked up by their own grid UID,
                // and both use the column UID AspUoM.
                item = items.Item(Controls.InspectionPoints.Aspects.MainGridUID);
                mtx = item.Specific as Matrix;
                cols = mtx.Columns;
                column = cols.Item(Controls.InspectionPoints.Aspects.Columns.UoM);
                validValues = column.ValidValues;
                try
                {
                    foreach (var tmpUnit in units)
                    {
                        try
                        {
                            validValues.Add(tmpUnit.Key.ToString(), tmpUnit.Value);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    column.ExpandType = BoExpandType.et_DescriptionOnly;

                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(cols);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(item);
                }

                item = items.Item(Controls.InspectionPoints.AspectPoints.MainGridUID);
                mtx = item.Specific as Matrix;
                cols = mtx.Columns;
                column = cols.Item(Controls.InspectionPoints.AspectPoints.Columns.UoM);
                validValues = column.ValidValues;
                try
                {
                    foreach (var tmpUnit in units)
                    {
                        try
                        {
                            validValues.Add(tmpUnit.Key.ToString(), tmpUnit.Value);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    column.ExpandType = BoExpandType.et_DescriptionOnly;

                }
                finally
                {
                    Memory.ReleaseComObject(validValues);
                    Memory.ReleaseComObject(column);
                    Memory.ReleaseComObject(cols);
                    Memory.ReleaseComObject(mtx);
                    Memory.ReleaseComObject(item);
                }
            }
            finally
            {
                Memory.ReleaseComObject(items);
            }
        }
        #endregion

        // Nested constant holders for the UIDs of form items and matrix columns. These strings
        // must match the UIDs in the form's XML layout, or the items.Item and cols.Item lookups
        // will fail.
        internal class Controls
        {
            internal class Header
            {
                public const string BPL = "BranchCmb";
                public const string AsgById = "AsgByCmb";
                public const string AsgToId = "AsgToCmb";
                public const string DepartmentCtrl = "DepartCmb";
                public const string TypeCtrl = "MiTypeCmb";
                public const string StatusCtrl = "MiStsCmb";
                public const string PriorityCtrl = "PMiTypeCmb";
                public const string ResourceTypeCtrl = "RscTypeCmb";
                public const string RevisionCodeCtrl = "RevCodeCmb";
                public const string MeterUnitCtrl = "MtrUntCmb";
            }
            internal class MiDetails
            {
                public const string ItemUID = "MiDetTab";
            }
            internal class EffectiveMeters
            {
                public const string MainGridUID = "DORBEFEN_MIT1";
                internal class Columns
                {
                    public const string EntryType = "EntryType";
                    public const string MeterUnit = "MeterUnit";
                    /// <summary>
                    /// Maps each column UniqueID of a matrix to its zero-based position at the time
                    /// of construction. For example, columns "#" and "EntryType" give {"#": 0,
                    /// "EntryType": 1}. Two columns with the same UniqueID would make Add throw.
                    /// The map is not updated if the matrix's columns change later.
                    /// </summary>
                    public class ColumnIndexes
                    {
                        public Dictionary<string, int> Columns { get; private set; }
                        public ColumnIndexes(Matrix mtx)
                        {
                            this.Columns = new Dictionary<string, int>();
                            SAPbouiCOM.Columns columns = mtx.Columns;
                            int count = columns.Count;
                            for (int i = 0; i < count; i++)
                            {
                                // The Column returned by columns.Item(i) here, and the Columns
                                // collection, are not passed to Memory.ReleaseComObject.
                                string uniqueId = columns.Item(i).UniqueID;
                                this.Columns.Add(uniqueId, i);
                            }
                        }
                    }
                }
            }
            internal class InspectionPoints
            {
                internal class Points
                {
                    internal class Columns
                    {
                    }
                }
                internal class Aspects
                {
                    public const string MainGridUID = "DORBEFEN_MIT5";
                    internal class Columns
                    {
                        public const string UoM = "AspUoM";
                    }
                }
                internal class AspectPoints
                {
                    public const string MainGridUID = "DORBEFEN_MIT6";
                    internal class Columns
                    {
                        public const string UoM = "AspUoM";
                    }
                }
                internal class Conditions
                {
                    internal class Columns
                    {
                    }
                }
            }
            internal class Financial
            {
            }
            internal class Remarks
            {
                public const string ItemTypeCtrl = "ItmTypeCmb";
                public const string OccurrenceCtrl = "OccurCmb";
            }
            internal class Activities
            {
                public const string MainGridUID = "DORBEFEN_MIT3";
                internal class Columns
                {
                    public const string ActivityTypeId = "ActionType";
                    public const string ContactType = "ContactTp";
                    public const string SubjectCode = "ContactSb";
                    public const string Priority = "Priority";
                }
            }
            internal class Attachments
            {
                internal class Columns
                {
                }
            }
        }
        // Nested class that groups nested classes for data tables and user data sources by form
        // section.
        internal class DataSources
        {
            internal class DataTables
            {
            }
            internal class UserDataSources
            {
                internal class Header
                {
                }
                internal class Points
                {
                }
            }
        }
        // Nested class that groups one nested class per form section under choose-from-list names.
        internal class ChooseFromLists
        {
            internal class Header
            {
            }
            internal class MiDetails
            {
            }
            internal class EffectiveMeters
            {
            }
            internal class Financial
            {
            }
            internal class Activities
            {
            }
            internal class Points
            {
            }
            internal class Aspects
            {
            }
            internal class AspectPoints
            {
            }
            internal class Conditions
            {
            }
        }
        // Nested class that groups context menu entries; it has one nested class, for effective
        // meters.
        internal class ContextMenu
        {
            internal class EffectiveMeters
            {
            }
        }
    }
}
