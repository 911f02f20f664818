/*
 * Defines three line tables for SAP Business One user-defined objects (tasks, tools and checklist
 * points) and a small helper that builds their fields. Each table class derives from UDOManager
 * and overrides CreateUDOTable. That override builds its field list through UDOFieldFactory and
 * wraps the list in a UDOTable of type bott_MasterDataLines with an empty key list. It then sets
 * the registration name and code from its own TableName and ObjectCode, along with the same
 * permission flags and a per-table archive table name. SetChildTables is empty in all three, so
 * none of them registers child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    /// <summary>
    /// Shared by all three table classes so that every field is configured through one path instead
    /// of repeating the setter calls.
    /// </summary>
    internal static class UDOFieldFactory
    {
        /// <summary>
        /// Builds one UDOTableField by always setting name, description and type, then applying
        /// each optional setting only when it was supplied. A subtype is applied only when one is
        /// given, an edit size only when it is above zero, and a default only when it is not null.
        /// Valid values are added in the order given. For the Safety call (db_Alpha, size 1,
        /// default "N", pairs Y/N), this yields SetEditSize(1), DefaultValue "N" and two
        /// ValidValuesMD entries.
        /// </summary>
        internal static UDOTableField Create(
            string name,
            string description,
            BoFieldTypes type,
            int size = 0,
            BoFldSubTypes? subType = null,
            string defaultValue = null,
            params (string Value, string Description)[] validValues)
        {
            UDOTableField field = new UDOTableField();
            field.SetName(name);
            field.SetDescription(description);
            field.SetType(type);
            if (subType.HasValue)
                field.SetSubType(subType.Value);
            // When no valid values are passed, the params array is empty rather than null, so the
            // loop simply does nothing. The null check only matters if a caller passes null
            // explicitly.
            if (validValues != null)
            {
                foreach (var validValue in validValues)
                    field.ValidValuesMD.Add(validValue.Value, validValue.Description);
            }
            // A size of 0, the default, skips SetEditSize entirely, so fields such as Sequence
            // keep whatever size the field type gets without an explicit edit size.
            if (size > 0)
                field.SetEditSize(size);
            if (defaultValue != null)
                field.DefaultValue = defaultValue;
            return field;
        }
    }

    [TableInstall(2)]
    public partial class TasksTable : UDOManager
    {
        public TasksTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Fields are built first because the UDOTable constructor takes the complete list together
        /// with the name, description, table type and keys.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            IUDOTable result = new UDOTable(
                fields,
                TableName,
                TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                CreateKeysCollection());

            // The UDO is registered under the same name as the table, with the code taken from
            // ObjectCode. Of the flags that follow, only logging and deletion are switched on;
            // find, archive, cancel, close, default form and year transfer are off.
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.CanLog            = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanFind           = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanArchive        = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCancel         = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanDelete         = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanClose          = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanYearTransfer   = SAPbobsCOM.BoYesNoEnum.tNO;
            // Each table points at its own archive table name: AMOT1 here, AMOT4 for tools and
            // AMOT2 for the checklist.
            result.ArchiveTableName  = "DORBEFEN_AMOT1";
            return result;
        }

        /// <summary>
        /// Left empty, so this lines table declares no child tables of its own.
        /// </summary>
        protected override void SetChildTables() { }

        /// <summary>
        /// Fields are added in a fixed order, and the list is handed to UDOTable in that same
        /// order.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // No size is passed, so this numeric field gets no explicit edit size.
            fields.Add(UDOFieldFactory.Create("Sequence",          "Sequence",           BoFieldTypes.db_Numeric));
            fields.Add(UDOFieldFactory.Create("TaskCode",          "Task Code",          BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("TaskName",          "Task Name",          BoFieldTypes.db_Alpha, 250));
            fields.Add(UDOFieldFactory.Create("Trade",             "Trade",              BoFieldTypes.db_Alpha, 100));
            // The subtype st_None is passed explicitly together with an edit size of 11; the
            // factory applies both because the subtype has a value and 11 is above zero.
            fields.Add(UDOFieldFactory.Create("EstimatedDuration", "Estimated Duration", BoFieldTypes.db_Numeric, 11, BoFldSubTypes.st_None));
            fields.Add(UDOFieldFactory.Create("PeopleRequired",    "PeopleRequired",     BoFieldTypes.db_Numeric, 11, BoFldSubTypes.st_None));

            return fields;
        }

        /// <summary>
        /// Returns a new empty list, so no user keys are defined on this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() => new List<IUDOTableKey>();
    }

    [TableInstall(2)]
    public partial class ToolsTable : UDOManager
    {
        public ToolsTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Follows the same construction and flag settings as TasksTable; only the field list and
        /// archive table name differ.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            IUDOTable result = new UDOTable(
                fields,
                TableName,
                TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                CreateKeysCollection());

            result.RegisteredUDOName  = TableName;
            result.RegisteredUDOCode  = ObjectCode;
            result.CanLog             = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanFind            = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanArchive         = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCancel          = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanDelete          = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanClose           = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanYearTransfer    = SAPbobsCOM.BoYesNoEnum.tNO;
            result.ArchiveTableName   = "DORBEFEN_AMOT4";
            return result;
        }

        protected override void SetChildTables() { }

        /// <summary>
        /// Most tool fields are alphanumeric with explicit sizes; the float fields below rely on
        /// subtypes instead of a size.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            fields.Add(UDOFieldFactory.Create("ItemCode",      "Item Code",                 BoFieldTypes.db_Alpha, 50));
            fields.Add(UDOFieldFactory.Create("ItemName",      "Item Name",                 BoFieldTypes.db_Alpha, 200));
            fields.Add(UDOFieldFactory.Create("RevisionCode",  "Revision Code",             BoFieldTypes.db_Alpha, 50));
            fields.Add(UDOFieldFactory.Create("MICode",        "MI Code",                   BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("MIName",        "MI Name",                   BoFieldTypes.db_Alpha, 200));
            fields.Add(UDOFieldFactory.Create("SerialNo",      "Serial No.",                BoFieldTypes.db_Alpha, 32));
            fields.Add(UDOFieldFactory.Create("EquipmentCard", "Equipment Card/Serial No.", BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("Description",   "Description",               BoFieldTypes.db_Alpha, 200));
            // Size is left at 0 by using a named subType argument, so SetEditSize is skipped and
            // only the st_Quantity subtype is applied.
            fields.Add(UDOFieldFactory.Create("Quantity",      "Quantity",                  BoFieldTypes.db_Float, subType: BoFldSubTypes.st_Quantity));
            fields.Add(UDOFieldFactory.Create("UoM",           "Unit of Measure",           BoFieldTypes.db_Alpha, 50));
            fields.Add(UDOFieldFactory.Create("WhsCode",       "Warehouse Code",            BoFieldTypes.db_Alpha, 20));
            fields.Add(UDOFieldFactory.Create("IssueType",     "Issue Type",                BoFieldTypes.db_Alpha, 15));
            // Hours and TotalHours are floats with the st_Measurement subtype and, as with
            // Quantity, no edit size.
            fields.Add(UDOFieldFactory.Create("Hours",         "Hours",                     BoFieldTypes.db_Float, subType: BoFldSubTypes.st_Measurement));
            fields.Add(UDOFieldFactory.Create("TotalHours",    "TotalHours",                BoFieldTypes.db_Float, subType: BoFldSubTypes.st_Measurement));
            fields.Add(UDOFieldFactory.Create("MO",            "MO",                        BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("Duration",      "MO Duration",               BoFieldTypes.db_Numeric, 11));

            // A one-character flag whose default "N" is also one of its two valid values, so new
            // rows start as "No".
            fields.Add(UDOFieldFactory.Create(
                "Safety", "Safety",
                BoFieldTypes.db_Alpha, 1, defaultValue: "N",
                validValues: new[]
                {
                    ("Y", "Yes"),
                    ("N", "No" ),
                }));

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection() => new List<IUDOTableKey>();
    }

    [TableInstall(2)]
    public partial class ChecklistTable : UDOManager
    {
        public ChecklistTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Same construction and flags as the other two tables, with archive table name AMOT2.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            IUDOTable result = new UDOTable(
                fields,
                TableName,
                TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                CreateKeysCollection());

            result.RegisteredUDOName  = TableName;
            result.RegisteredUDOCode  = ObjectCode;
            result.CanLog             = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanFind            = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanArchive         = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCancel          = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanDelete          = SAPbobsCOM.BoYesNoEnum.tYES;
            result.CanClose           = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            result.CanYearTransfer    = SAPbobsCOM.BoYesNoEnum.tNO;
            result.ArchiveTableName   = "DORBEFEN_AMOT2";
            return result;
        }

        protected override void SetChildTables() { }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // Sequence carries no size, while TaskLineNum below is numeric with size 11.
            fields.Add(UDOFieldFactory.Create("Sequence",    "Sequence",        BoFieldTypes.db_Numeric));
            fields.Add(UDOFieldFactory.Create("TaskLineNum", "Task Line No.",   BoFieldTypes.db_Numeric, 11));
            fields.Add(UDOFieldFactory.Create("CheckCode",   "Checkpoint Code", BoFieldTypes.db_Alpha,   100));
            fields.Add(UDOFieldFactory.Create("CheckScope",  "Check Scope",     BoFieldTypes.db_Alpha,   250));

            // A two-character code field with a width of 2 that fits every listed code. Its
            // default "CI" is the first of the six valid values.
            fields.Add(UDOFieldFactory.Create(
                "Type", "Type",
                BoFieldTypes.db_Alpha, 2, defaultValue: "CI",
                validValues: new[]
                {
                    ("CI", "Checklist Item"),
                    ("QS", "Question"      ),
                    ("QN", "Quantitative"  ),
                    ("QL", "Qualitative"   ),
                    ("IN", "Inspection"    ),
                    ("MR", "Meter Reading" ),
                }));

            // RequiredEntry, Done and FollowUp share the same pattern: one character, default "N",
            // and the valid values Y and N.
            fields.Add(UDOFieldFactory.Create(
                "RequiredEntry", "Required Entry",
                BoFieldTypes.db_Alpha, 1, defaultValue: "N",
                validValues: new[]
                {
                    ("Y", "Yes"),
                    ("N", "No" ),
                }));

            fields.Add(UDOFieldFactory.Create(
                "Done", "Done",
                BoFieldTypes.db_Alpha, 1, defaultValue: "N",
                validValues: new[]
                {
                    ("Y", "Yes"),
                    ("N", "No" ),
                }));

            fields.Add(UDOFieldFactory.Create("MeterType", "Meter Type",             BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("Findings",  "Findings",               BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("MICode",    "Maintainable Item Code", BoFieldTypes.db_Alpha, 100));

            fields.Add(UDOFieldFactory.Create(
                "FollowUp", "Follow-up",
                BoFieldTypes.db_Alpha, 1, defaultValue: "N",
                validValues: new[]
                {
                    ("Y", "Yes"),
                    ("N", "No" ),
                }));

            // Memo fields get neither a size nor valid values from the factory, so only name,
            // description and type are set.
            fields.Add(UDOFieldFactory.Create("MemoFollowUp",         "Memo Follow Up",         BoFieldTypes.db_Memo));
            // Has a default "H" but no valid-value list, so the factory only sets the
            // one-character size and the default.
            fields.Add(UDOFieldFactory.Create("SourceFollowUp",       "Source of Follow-up",    BoFieldTypes.db_Alpha, 1, defaultValue: "H"));
            fields.Add(UDOFieldFactory.Create("Remarks",              "Remarks",                BoFieldTypes.db_Memo));
            fields.Add(UDOFieldFactory.Create("Aspect",               "Aspect",                 BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("AspectDescription",    "Aspect Description",     BoFieldTypes.db_Alpha, 250));
            fields.Add(UDOFieldFactory.Create("PointType",            "Point Type",             BoFieldTypes.db_Alpha, 100));
            fields.Add(UDOFieldFactory.Create("PointTypeDescription", "Point Type Description", BoFieldTypes.db_Alpha, 250));
            fields.Add(UDOFieldFactory.Create("TemplateMO",           "Template MO",            BoFieldTypes.db_Alpha, 100));

            // The two-character status field defaults to "WR", which is one of its ten valid
            // values, so a new checklist row starts with that status.
            fields.Add(UDOFieldFactory.Create(
                "MainOrderStatus", "Maintenance Order Status",
                BoFieldTypes.db_Alpha, 2, defaultValue: "WR",
                validValues: new[]
                {
                    ("NO", "NotSet"      ),
                    ("WR", "WorkRequest" ),
                    ("NS", "NotScheduled"),
                    ("SC", "Scheduled"   ),
                    ("RL", "Released"    ),
                    ("ST", "Started"     ),
                    ("ON", "OnHold"      ),
                    ("FN", "Finished"    ),
                    ("CL", "Closed"      ),
                    ("CN", "Cancelled"   ),
                }));

            // The priority is a plain 100-character text field with default "L" and no valid-value
            // list, so any text up to that size can be stored.
            fields.Add(UDOFieldFactory.Create("MainOrderPriority", "Maintenance Order Priority", BoFieldTypes.db_Alpha, 100, defaultValue: "L"));

            return fields;
        }

        /// <summary>
        /// As in the other tables, an empty key list is returned, so no user keys are created.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() => new List<IUDOTableKey>();
    }
}
