/*
 * Describes, through the SAP Business One DI API, a document-type user-defined object: its header
 * fields, its find columns, its numbering and permissions, its printable layout, and the names of
 * its twelve child tables. CreateUDOTable joins these pieces. It calls GetHeaderColumns,
 * GetFindColumns and GetHeaderKeys, passes their lists to the UDOTable constructor, and then sets
 * the object flags on the new instance. SetChildTables is a separate override that only appends
 * class names to the inherited ChildTablesClasses list. The class adds no fields of its own, and
 * each builder method returns a new list on every call.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder {
    [TableInstall]
    public partial class MaintenanceOrderTable : UDOManager
    {
        /// <summary>
        /// The constructor only hands the connection to UDOManager; the table description is built
        /// in the overrides, not here.
        /// </summary>
        public MaintenanceOrderTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the whole object description in one pass. TableName, TableDescription and
        /// ObjectCode are each reused in several places: the permission entry, the report layout
        /// and the registration. Changing one of them therefore changes all of those places
        /// together. The header, find and key lists are built first because the UDOTable
        /// constructor takes them as arguments; every flag below is set on the instance it returns.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // A single permission entry with Full, Read-only and None choices (bou_FullReadNone),
            // registered under the given key string. ObjectCode is wrapped in an array because the
            // entry accepts a list of object codes; here it covers just this one object.
            List<DocumentAuthorizationInfo> info = new List<DocumentAuthorizationInfo>();
            info.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMAINT", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // A single layout, for English only, pointing at a Crystal report file by relative
            // path. The @ makes the backslashes literal; without it, "\R" in a plain string would
            // be an unrecognized escape sequence and the file would not compile.
            List<DocumentLayoutInfo> docLayouts = new List<DocumentLayoutInfo>();
            docLayouts.Add(new DocumentLayoutInfo(TableDescription, @"UI\Reports\PF_MaintenanceOrder_EN.rpt", true, BoLanguages.ln_English));

            // bott_Document makes the platform add document system columns such as DocEntry,
            // DocNum and Series. GetFindColumns searches on these even though GetHeaderColumns
            // never declares them. User fields declared here are stored with a U_ prefix on their
            // names.
            IUDOTable table = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_Document, GetHeaderKeys());
            // The registered code is ObjectCode and the registered name is TableName. ObjectCode
            // is the same value placed in the permission entry, so the permission and the
            // registration stay matched.
            table.RegisteredUDOCode = ObjectCode;
            table.RegisteredUDOName = TableName;
            table.ArchiveTableName = ArchiveTableName;
            // Attaches the layout list built above to a report type. The empty second argument is
            // passed as is.
            table.ReportType = new ReportTypeUDO("MaintenanceOrderType", "", "DORBEFEN_MainOrd", docLayouts);
            // Numbering series are managed for this object. This is what fills the Series and
            // DocNum columns offered in the find list.
            table.ManageSeries = BoYesNoEnum.tYES;
            // Turns on the change log for this object.
            table.CanLog = BoYesNoEnum.tYES;
            // Find mode is enabled; the columns it offers are the ones returned by GetFindColumns.
            table.CanFind = BoYesNoEnum.tYES;
            // Of the lifecycle actions, only Delete is switched on. Archive, Cancel and Close are
            // off. MOStatus still carries CL and CN values, so those states are kept as field data
            // rather than through the object's own close or cancel actions.
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            // No platform-generated default form is requested for this object.
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            // Year transfer is switched off for this object.
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // The permission group node under which the entry from the info list appears. It uses
            // the same three-way Full/Read-only/None choice as that entry.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, info);

            return table;
        }

        /// <summary>
        /// Appends twelve child table class names. nameof yields each class's simple name as a
        /// compile-time string, so renaming a child class updates the string automatically, and
        /// removing one stops the build. List.AddRange does not skip duplicates, so every call adds
        /// all twelve names again after whatever the list already holds.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[]
            {
                nameof(TasksTable), nameof(ChecklistTable), nameof(MaterialsTable), nameof(ToolsTable),
                nameof(AttachmentsTable), nameof(ActivitiesTable), nameof(DocumentsTable), nameof(RouteMaintenanceOrdersTable),
                nameof(RouteTasksTable), nameof(RouteChecklistTable), nameof(RouteMaterialsTable), nameof(RouteToolsTable)
            });
        }

        /// <summary>
        /// Returns the header fields in the order they are declared. Names are given without the U_
        /// prefix, which the find columns add. The single variable is reassigned to a new object
        /// before each Add, so earlier list entries are never changed by the later initializers.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> retList = new List<IUDOField>();
            // Codes in this table generally get 100 characters and names get 250, as in
            // MICode/MIName here and MaterialListCode/MaterialListName further down.
            UDOTableField _udoTableField = new UDOTableField
            {
                Name = "MICode",
                Description = "MI Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MIName",
                Description = "MI Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ProblemCode",
                Description = "Problem Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MIClassCode",
                Description = "MI Class Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MICategoryCode",
                Description = "MI Category Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "TemplateMO",
                Description = "Template MO",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            // A Y/N flag: the valid-values list restricts input to Y or N, EditSize 1 matches the
            // one-character keys, and the default N is one of those keys. MODependent, Warranty
            // and the three PmSch flags repeat this exact pattern.
            _udoTableField = new UDOTableField
            {
                Name = "MIExclude",
                Description = "MI Exclude",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { {"Y","Yes"}, {"N","No"} },
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MODependent",
                Description = "MO Dependent",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "JobScope",
                Description = "Job Scope",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            retList.Add(_udoTableField);
            // Six two-letter type keys with default MR. EditSize 2 means a new key must stay at
            // two characters to fit. The trailing comma inside the collection initializer is legal
            // C# and adds no entry.
            _udoTableField = new UDOTableField
            {
                Name = "MOType",
                Description = "MO Type",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { {"MR", "Maintenance Request"}, {"SR", "Setup Request"}, {"CR", "Change Over Request"},
                    {"NR", "Manual Request"}, {"BR", "Breakdown"}, {"PR", "PM Request"}, },
                EditSize = 2,
                DefaultValue = "MR"
            };
            retList.Add(_udoTableField);
            // Nine two-letter status keys, starting from WR by default. Any key added later must
            // also fit in EditSize 2.
            _udoTableField = new UDOTableField
            {
                Name = "MOStatus",
                Description = "MO Status",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { {"WR", "Work Request"}, {"NS", "Not Scheduled"}, {"SC", "Scheduled"}, {"RL", "Released"},
                    {"ST", "Started"}, {"ON", "On Hold"}, {"FN", "Finished"}, {"CL", "Closed"}, {"CN", "Cancelled"}, },
                EditSize = 2,
                DefaultValue = "WR"
            };
            retList.Add(_udoTableField);
            // Priority is free text of up to 100 characters, with no valid-values list, so the
            // table itself does not limit its contents.
            _udoTableField = new UDOTableField
            {
                Name = "MOPriority",
                Description = "MO Priority",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MOClassCode",
                Description = "MO Class Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MOCategoryCode",
                Description = "MO Category Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            // Duration and HoursPerDay are db_Numeric, which holds whole numbers, with EditSize
            // 11. No unit is fixed by the field definition.
            _udoTableField = new UDOTableField
            {
                Name = "Duration",
                Description = "MO Duration",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "HoursPerDay",
                Description = "Hours Per Day",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retList.Add(_udoTableField);
            // Each scheduled moment is split across two columns: a date field, and a separate
            // db_Date field with the st_Time subtype for the time. A reader needs both, for
            // example SchStartDate plus SchStartTime, to get one point in time. The report,
            // status, closing, finishing, canceling, testing and close pairs below follow the same
            // scheme.
            _udoTableField = new UDOTableField
            {
                Name = "SchStartDate",
                Description = "Scheduled Start Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "SchEndDate",
                Description = "Scheduled End Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "SchStartTime",
                Description = "Scheduled Start Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "SchEndTime",
                Description = "Scheduled End Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            // Location, source and dependence values are plain text. SourceMO allows 100
            // characters, while Dependence and PMSchedule allow 50.
            _udoTableField = new UDOTableField
            {
                Name = "MILocation",
                Description = "MI Location",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "SourceMO",
                Description = "Source MO",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Dependence",
                Description = "Dependence",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PMSchedule",
                Description = "PM Schedule",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            retList.Add(_udoTableField);
            // PmSchType is a single character with no valid-values list, so the table does not fix
            // which codes may appear.
            _udoTableField = new UDOTableField
            {
                Name = "PmSchType",
                Description = "PM Schedule Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1
            };
            retList.Add(_udoTableField);
            // Holds a line number as a whole number, stored separately from the PMSchedule text
            // field above.
            _udoTableField = new UDOTableField
            {
                Name = "PmSchLineId",
                Description = "PM Schedule Line Id",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            retList.Add(_udoTableField);
            // Trigger and required moments for the schedule, each stored as a date plus a separate
            // time column, in the same two-column scheme as the scheduled dates.
            _udoTableField = new UDOTableField
            {
                Name = "PmSchTriggerDate",
                Description = "PM Schedule Trigger Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchTriggerTime",
                Description = "PM Schedule Trigger Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchRequiredDate",
                Description = "PM Schedule Required Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchRequiredTime",
                Description = "PM Schedule Required Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            // Trigger and required values are db_Float with the st_Measurement subtype, so they
            // can hold fractions. PmSchMeterUnit and PmSchEMType are separate text fields next to
            // these numbers.
            _udoTableField = new UDOTableField
            {
                Name = "PmSchTriggerValue",
                Description = "PM Schedule Trigger Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchRequiredValue",
                Description = "PM Schedule Required Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchEMType",
                Description = "PM Schedule EM Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchMeterUnit",
                Description = "PM Schedule Meter Unit",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            retList.Add(_udoTableField);
            // Two independent Y/N flags, PmSchTimeBased and PmSchMeterBased. Each defaults to N
            // and is declared on its own, so the field definitions allow both to be Y or both to
            // be N.
            _udoTableField = new UDOTableField
            {
                Name = "PmSchTimeBased",
                Description = "Time Based",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = {{"Y", "Yes"}, { "N", "No"}},
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchMeterBased",
                Description = "Meter Based",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = {{"Y", "Yes"}, { "N", "No"}},
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "PmSchExclude",
                Description = "Exclude",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = {{"Y", "Yes"}, { "N", "No"}},
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            // Has a default of N and a size of one character but no ValidValuesMD, unlike the Y/N
            // flags around it. Its allowed codes are therefore not listed by the field definition.
            _udoTableField = new UDOTableField
            {
                Name = "PmSchTriggeredBy",
                Description = "Triggered By",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            // SourceMOR allows 50 characters, half the size of SourceMO.
            _udoTableField = new UDOTableField
            {
                Name = "SourceMOR",
                Description = "Source MOR",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            retList.Add(_udoTableField);
            // Downtime is stored as text of up to 32 characters, not as a number. Any arithmetic
            // on it needs a conversion first.
            _udoTableField = new UDOTableField
            {
                Name = "Downtime",
                Description = "Downtime",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Warranty",
                Description = "Warranty",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                EditSize = 1,
                DefaultValue = "N"
            };
            retList.Add(_udoTableField);
            // User-related fields (CreatedBy, ReportedBy, AssignedBy, AssignedTo) are all text of
            // up to 32 characters.
            _udoTableField = new UDOTableField
            {
                Name = "CreatedBy",
                Description = "Created By",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ReportedBy",
                Description = "Reported By",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            };
            retList.Add(_udoTableField);
            // The first of the event date/time pairs. Each event has its own two columns, so
            // setting one event's date does not affect another event's columns.
            _udoTableField = new UDOTableField
            {
                Name = "ReportDate",
                Description = "Report Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ReportTime",
                Description = "Report Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "AssignedBy",
                Description = "Assigned By",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "AssignedTo",
                Description = "Assigned To",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 32
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "StatusDate",
                Description = "Status Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "StatusTime",
                Description = "Status Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ClosingDate",
                Description = "Closing Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ClosingTime",
                Description = "Closing Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "FinishingDate",
                Description = "Finishing Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "FinishingTime",
                Description = "Finishing Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "CancelingDate",
                Description = "Canceling Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "CancelingTime",
                Description = "Canceling Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "TestingDate",
                Description = "Testing Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "TestingTime",
                Description = "Testing Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            // db_Memo fields take no EditSize and hold long text. Remarks and ClosingRemarks below
            // are memos too.
            _udoTableField = new UDOTableField
            {
                Name = "Memo",
                Description = "Memo",
                Type = BoFieldTypes.db_Memo
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MaterialListCode",
                Description = "Material List Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MaterialListName",
                Description = "Material List Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "MaterialListClass",
                Description = "Material List Class",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo,
                SubType = BoFldSubTypes.st_None
            };
            retList.Add(_udoTableField);
            // ClosingProblemCode shares the description "Problem Code" with ProblemCode, but the
            // names differ, so these are two separate columns. The same applies to ClosingRemarks
            // and Remarks, which are both labeled "Remarks".
            _udoTableField = new UDOTableField
            {
                Name = "ClosingProblemCode",
                Description = "Problem Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            // Failure, cause and action codes are plain 100-character text with no valid-values
            // list.
            _udoTableField = new UDOTableField
            {
                Name = "FailureCode",
                Description = "Failure Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "CauseCode",
                Description = "Cause Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ActionCode",
                Description = "Action Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "ClosingRemarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo
            };
            retList.Add(_udoTableField);
            // CloseDate and CloseTime are a separate pair from ClosingDate and ClosingTime above.
            // Each pair is written and read independently.
            _udoTableField = new UDOTableField
            {
                Name = "CloseDate",
                Description = "Close Date",
                Type = BoFieldTypes.db_Date
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "CloseTime",
                Description = "Close Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            retList.Add(_udoTableField);
            // The project and the five dimension fields each hold up to 20 characters of text.
            _udoTableField = new UDOTableField
            {
                Name = "FinancialProject",
                Description = "Financial Project",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Dimension1",
                Description = "Dimension1",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Dimension2",
                Description = "Dimension2",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Dimension3",
                Description = "Dimension3",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Dimension4",
                Description = "Dimension4",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retList.Add(_udoTableField);
            _udoTableField = new UDOTableField
            {
                Name = "Dimension5",
                Description = "Dimension5",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            retList.Add(_udoTableField);
            // The returned order is the declaration order above. Adding a field anywhere in the
            // sequence changes the position of every field after it.
            return retList;
        }

        /// <summary>
        /// Returns fifteen find columns. DocEntry, Series and DocNum are the document system
        /// columns that come from bott_Document; the remaining twelve are header fields referenced
        /// by their stored U_ names. If a header field is renamed in GetHeaderColumns, its alias
        /// here must change with it, or the find entry will no longer match any column.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> retList = new List<IUDOFindColumn>();
            // A new UDOFindColumn is created before each entry is filled, so the setter calls
            // never change a column that is already in the list.
            UDOFindColumn _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("DocEntry");
            _udoFindColumn.SetColumnDescription("Document ID");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("Series");
            _udoFindColumn.SetColumnDescription("Series");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("DocNum");
            _udoFindColumn.SetColumnDescription("DocNum");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            // An alias is the header field Name with U_ in front. For example, Name "MICode"
            // becomes "U_MICode", and "SchStartDate" becomes "U_SchStartDate".
            _udoFindColumn.SetColumnAlias("U_MICode");
            _udoFindColumn.SetColumnDescription("MI Code");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_ProblemCode");
            _udoFindColumn.SetColumnDescription("Problem Code");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MIClassCode");
            _udoFindColumn.SetColumnDescription("MI Class Code");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MICategoryCode");
            _udoFindColumn.SetColumnDescription("MI Category Code");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_TemplateMO");
            _udoFindColumn.SetColumnDescription("Template MO");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MOType");
            _udoFindColumn.SetColumnDescription("MO Type");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MOStatus");
            _udoFindColumn.SetColumnDescription("MO Status");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MOPriority");
            _udoFindColumn.SetColumnDescription("MO Priority");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MOClassCode");
            _udoFindColumn.SetColumnDescription("MO Class Code");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_MOCategoryCode");
            _udoFindColumn.SetColumnDescription("MO Category Code");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_SchStartDate");
            _udoFindColumn.SetColumnDescription("Scheduled Start Date");
            retList.Add(_udoFindColumn);
            _udoFindColumn = new UDOFindColumn();
            _udoFindColumn.SetColumnAlias("U_SchEndDate");
            _udoFindColumn.SetColumnDescription("Scheduled End Date");
            retList.Add(_udoFindColumn);
            return retList;
        }


        /// <summary>
        /// Returns a new empty list, so no user keys are declared for the header table.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }
    }
}
