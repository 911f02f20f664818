/*
 * Defines the schema and registration settings of a user-defined document object through the SAP
 * Business One DI API (SAPbobsCOM), without reading or writing any rows itself. CreateUDOTable
 * assembles a UDOTable from three private builders: header fields, find columns and an empty
 * header key list. It also sets the document's series, logging, cancel and close flags and
 * attaches a two-level authorization. SetChildTables names one child table class. The only values
 * shared between these methods are the inherited TableName, TableDescription, ObjectCode and
 * ArchiveTableName, so the names used for registration, captions and permissions all stay the
 * same.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MeterReading
{
    [TableInstall]
    public partial class MeterReadingTable : UDOManager
    {
        /// <summary>
        /// Keeps no state of its own and hands the DI connection straight to the base class. Every
        /// database action for this table therefore goes through that base.
        /// </summary>
        public MeterReadingTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns a fully configured document object on each call. The builders run inside the
        /// UDOTable constructor call, so each call yields fresh field and column lists rather than
        /// shared ones.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Registers one permission entry for this document under the "DORBEFEN_PMAINT" group,
            // tied to ObjectCode. The permission options are bou_FullReadNone, so a user can be
            // given full, read-only or no access.
            var opt = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMAINT", BoUPTOptions.bou_FullReadNone,2, new[] { ObjectCode })
            };
            // bott_Document makes this a document-type table, which gives it the DocEntry, DocNum
            // and Series system columns that GetFindColumns lists without a U_ prefix.
            var udoTable = new UDOTable(this.GetHeaderColumns(), this.GetFindColumns(), TableName, TableDescription,
                BoUTBTableType.bott_Document, this.GetHeaderKeys());
            // Registers the object under ObjectCode, the same code passed to the permission entry
            // above, so the permission and the object stay linked.
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            // With series management on, DocNum is numbered per Series. That is why both appear as
            // separate find columns.
            udoTable.ManageSeries = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            // Records are meant to end through cancel or close and not through delete or archive.
            // CanCancel and CanClose are on, and CanDelete and CanArchive are off.
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tYES;
            udoTable.CanDelete = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tYES;
            // No default form is generated, so the object relies on screens defined by other code.
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Wraps the single permission entry from opt in a parent group with the same
            // bou_FullReadNone options. opt has to be built before this line, which is why it
            // comes first in the method.
            udoTable.Authorizations = new AuthorizationUDO(
                "CT_ProcessForce",
                "Process Force",
                BoUPTOptions.bou_FullReadNone,
                opt);
            return udoTable;
        }
        /// <summary>
        /// Adds the child class name as a string. nameof keeps the string in step if
        /// InheritencesTable is renamed, and a rename that is missed fails at compile time.
        /// AddRange appends, so running this twice on the same instance lists the child twice.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[] {
                nameof(InheritencesTable)
            });
        }
        /// <summary>
        /// Builds the header user fields in a fixed order, and the list order is the order they are
        /// added. Alpha fields with a ValidValuesMD list use keys no longer than their EditSize.
        /// For example, Status has EditSize 2 and two-letter keys such as "ST", and CreatedFromType
        /// has EditSize 3 and keys such as "OTH". Each DefaultValue given next to a list is one of
        /// that list's keys.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var list = new List<IUDOField>();
            var pfMICodeField = new UDOTableField
            {
                Name = "MICode",
                Description = "MI Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            list.Add(pfMICodeField);
            // Single-character code whose default "D" is one of the two keys added just below. A
            // longer key would not fit EditSize 1.
            var pfEntryTypeField = new UDOTableField
            {
                Name = "EntryType",
                Description = "Entry Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "D"
            };
            pfEntryTypeField.ValidValuesMD.Add("R", "Reading");
            pfEntryTypeField.ValidValuesMD.Add("D", "Difference");
            list.Add(pfEntryTypeField);
            // Numeric reading fields use db_Float with the st_Measurement subtype rather than
            // integers, so fractional meter values can be stored.
            var pfReadingField = new UDOTableField
            {
                Name = "Reading",
                Description = "Reading Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfReadingField);
            var pfLastReadingField = new UDOTableField
            {
                Name = "LastReading",
                Description = "Reading Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfLastReadingField);
            var pfCalculatedCurrentReadingField = new UDOTableField
            {
                Name = "CalculatedCurrentReading",
                Description = "Calculated Current Reading",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfCalculatedCurrentReadingField);
            var pfDerivedReadingField = new UDOTableField
            {
                Name = "DerivedReading",
                Description = "Derived Reading",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfDerivedReadingField);
            var pfTotalUsageField = new UDOTableField
            {
                Name = "TotalUsage",
                Description = "Total Usage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfTotalUsageField);
            var pfUsageSinceInstallField = new UDOTableField
            {
                Name = "UsageSinceInstall",
                Description = "Usage Since Install",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfUsageSinceInstallField);
            var pfPhysicalMeterCurrentUsageField = new UDOTableField
            {
                Name = "PhysicalMeterCurrentUsage",
                Description = "Physical Meter Current Usage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfPhysicalMeterCurrentUsageField);
            var pfPhysicalMeterTotalUsageField = new UDOTableField
            {
                Name = "PhysicalMeterTotalUsage",
                Description = "Physical Meter Total Usage",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfPhysicalMeterTotalUsageField);
            // These document reference fields are alpha with EditSize 11. Eleven characters can
            // hold any 32-bit integer written in decimal, including its sign, so an entry number
            // can be stored as text.
            var pfMaintenanceOrderField = new UDOTableField
            {
                Name = "MaintenanceOrder",
                Description = "Maintenance Order",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 11
            };
            list.Add(pfMaintenanceOrderField);
            var pfLastReadingDocumentField = new UDOTableField
            {
                Name = "LastReadingDocument",
                Description = "Last Reading Document",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 11
            };
            list.Add(pfLastReadingDocumentField);
            // Whole-number counter with no EditSize set, so the size comes from the DI API default
            // for db_Numeric.
            var pfNumberTurnsOverField = new UDOTableField
            {
                Name = "NumberTurnsOver",
                Description = "Number of Counters Turns Over",
                Type = BoFieldTypes.db_Numeric
            };
            list.Add(pfNumberTurnsOverField);
            var pfMaintenanceOrderCheckpointLineNumField = new UDOTableField
            {
                Name = "MaintenanceOrderCheckpointLineNum",
                Description = "Maintenance Order Checkpoin Line Numer",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            list.Add(pfMaintenanceOrderCheckpointLineNumField);
            var pfFollowUpMaintenanceOrderField = new UDOTableField
            {
                Name = "FollowUpMaintenanceOrder",
                Description = "Follow-Up Maintenance Order",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 11
            };
            list.Add(pfFollowUpMaintenanceOrderField);
            // Date and Time are separate fields, and both use db_Date. Time is marked as a time of
            // day only through the st_Time subtype.
            var pfDateField = new UDOTableField
            {
                Name = "Date",
                Description = "Date",
                Type = BoFieldTypes.db_Date
            };
            list.Add(pfDateField);
            var pfTimeField = new UDOTableField
            {
                Name = "Time",
                Description = "Time",
                Type = BoFieldTypes.db_Date,
                SubType = BoFldSubTypes.st_Time
            };
            list.Add(pfTimeField);
            var pfPhysicalMIcodeField = new UDOTableField
            {
                Name = "PhysicalMICode",
                Description = "Physical Meter MI Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            list.Add(pfPhysicalMIcodeField);
            // Alpha field limited to one character. Its default "E" must match a key added below,
            // or new records would start with a value outside the list.
            var pfMeterField = new UDOTableField
            {
                Name = "Meter",
                Description = "Meter",

                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "E",
                EditSize = 1
            };
            pfMeterField.ValidValuesMD.Add("E", "Effective");
            pfMeterField.ValidValuesMD.Add("P", "Physical");
            list.Add(pfMeterField);
            var pfMeterTypeField = new UDOTableField
            {
                Name = "MeterType",
                Description = "Meter Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            list.Add(pfMeterTypeField);
            var pfMeterUnitField = new UDOTableField
            {
                Name = "MeterUnit",
                Description = "Meter Unit",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            list.Add(pfMeterUnitField);
            // Status codes are two letters to fit EditSize 2, and new documents start as "ST". The
            // "CN" key sits beside the CanCancel setting on the object itself.
            var pfStatusField = new UDOTableField
            {
                Name = "Status",
                Description = "Status",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "ST",
                EditSize = 2
            };
            pfStatusField.ValidValuesMD.Add("ST", "Started");
            pfStatusField.ValidValuesMD.Add("CA", "Calculated");
            pfStatusField.ValidValuesMD.Add("PR", "Propagated");
            pfStatusField.ValidValuesMD.Add("CL", "Closed");
            pfStatusField.ValidValuesMD.Add("CN", "Canceled");
            list.Add(pfStatusField);
            var pfCheckpointCodeField = new UDOTableField
            {
                Name = "CheckCode",
                Description = "Checkpoint Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            list.Add(pfCheckpointCodeField);
            var pfCheckpointScopeField = new UDOTableField
            {
                Name = "CheckScope",
                Description = "Check Scope",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            list.Add(pfCheckpointScopeField);
            // Only "MR" takes its display text from TableDescription rather than a fixed literal.
            // Its caption therefore changes whenever the table description does.
            var pfCheckpointTypeField = new UDOTableField
            {
                Name = "CheckpointType",
                Description = "Checkpoint Type",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "CI",
                EditSize = 2
            };
            pfCheckpointTypeField.ValidValuesMD.Add("CI", "Checklist Item");
            pfCheckpointTypeField.ValidValuesMD.Add("QS", "Question");
            pfCheckpointTypeField.ValidValuesMD.Add("QN", "Quantitative");
            pfCheckpointTypeField.ValidValuesMD.Add("QL", "Qualitative");
            pfCheckpointTypeField.ValidValuesMD.Add("IN", "Inspection");
            // If TableDescription were empty here, this valid value would have no readable
            // caption.
            pfCheckpointTypeField.ValidValuesMD.Add("MR", TableDescription);
            list.Add(pfCheckpointTypeField);
            var pfFindingCodeField = new UDOTableField
            {
                Name = "FindCode",
                Description = "Finding Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            list.Add(pfFindingCodeField);
            // RequiredEntry, Done, FollowUp and IsCorrection share the same Y/N pattern: EditSize
            // 1, default "N" and the two keys "Y" and "N".
            var pfRequiredEntryField = new UDOTableField
            {
                Name = "RequiredEntry",
                Description = "Required Entry",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1
            };
            pfRequiredEntryField.ValidValuesMD.Add("Y", "Yes");
            pfRequiredEntryField.ValidValuesMD.Add("N", "No");
            list.Add(pfRequiredEntryField);
            var pfDoneField = new UDOTableField
            {
                Name = "Done",
                Description = "Done",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1
            };
            pfDoneField.ValidValuesMD.Add("Y", "Yes");
            pfDoneField.ValidValuesMD.Add("N", "No");
            list.Add(pfDoneField);
            var pfFollowUpField = new UDOTableField
            {
                Name = "FollowUp",
                Description = "Follow-up",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1
            };
            pfFollowUpField.ValidValuesMD.Add("Y", "Yes");
            pfFollowUpField.ValidValuesMD.Add("N", "No");
            list.Add(pfFollowUpField);
            // Unlike the other coded fields, this one gets only a default of "H" and no
            // ValidValuesMD list, so no fixed set of keys is declared for it here.
            var pfSourceFollowUpField = new UDOTableField
            {
                Name = "SourceFollowUp",
                Description = "Source of Follow-up",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "H",
                EditSize = 1
            };
            list.Add(pfSourceFollowUpField);
            var pfTemplateMainOrderField = new UDOTableField
            {
                Name = "TemplateMainOrder",
                Description = "Template Maintenance Order",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            list.Add(pfTemplateMainOrderField);

            // Ten two-letter keys fit EditSize 2. Records start at "WR" unless another value is
            // supplied.
            var pfMainOrderStatus = new UDOTableField
            {
                Name = "MainOrderStatus",
                Description = "Maintenance Order Status",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "WR",
                EditSize = 2

            };
            pfMainOrderStatus.ValidValuesMD.Add("NO", "NotSet");
            pfMainOrderStatus.ValidValuesMD.Add("WR", "WorkRequest");
            pfMainOrderStatus.ValidValuesMD.Add("NS", "NotScheduled");
            pfMainOrderStatus.ValidValuesMD.Add("SC", "Scheduled");
            pfMainOrderStatus.ValidValuesMD.Add("RL", "Released");
            pfMainOrderStatus.ValidValuesMD.Add("ST", "Started");
            pfMainOrderStatus.ValidValuesMD.Add("ON", "OnHold");
            pfMainOrderStatus.ValidValuesMD.Add("FN", "Finished");
            pfMainOrderStatus.ValidValuesMD.Add("CL", "Closed");
            pfMainOrderStatus.ValidValuesMD.Add("CN", "Cancelled");

            list.Add(pfMainOrderStatus);


            // EditSize 100 with a one-letter default and no valid-value list, so values here are
            // not tied to a declared key set.
            var pfMainOrderPriority = new UDOTableField
            {
                Name = "MainOrderPriority",
                Description = "Maintenance Order Priority",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100,
                DefaultValue = "L"
            };
            list.Add(pfMainOrderPriority);
            // Memo and Remarks use db_Memo, so they have no EditSize and can hold long text.
            var pfMemoField = new UDOTableField
            {
                Name = "Memo",
                Description = "Memo",

                Type = BoFieldTypes.db_Memo
            };
            list.Add(pfMemoField);
            // The three-letter keys match EditSize 3 exactly. The default "OTH" is the first key
            // added below.
            var pfCreatedFromTypeField = new UDOTableField
            {
                Name = "CreatedFromType",
                Description = "Created From Type",

                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "OTH",
                EditSize = 3
            };
            pfCreatedFromTypeField.ValidValuesMD.Add("OTH", "Other");
            pfCreatedFromTypeField.ValidValuesMD.Add("MIM", "Maintenable Item Effective Meter");
            pfCreatedFromTypeField.ValidValuesMD.Add("MIS", "Maintenable Item Meter Setup Correction");
            pfCreatedFromTypeField.ValidValuesMD.Add("MIC", "Maintenable Item Meter Connection");
            pfCreatedFromTypeField.ValidValuesMD.Add("MOC", "Maintenance Order Check Point");
            list.Add(pfCreatedFromTypeField);
            // Plain numeric field with no default or valid values, so it holds whatever integer
            // the calling code writes.
            var pfReadingsOrderField = new UDOTableField
            {
                Name = "ReadingsOrder",
                Description = "Readings Order",
                Type = BoFieldTypes.db_Numeric
            };
            list.Add(pfReadingsOrderField);
            var pfMaxValueField = new UDOTableField
            {
                Name = "MaxValue",
                Description = "Maximum Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            list.Add(pfMaxValueField);
            var pfIsCorrectionField = new UDOTableField
            {
                Name = "IsCorrection",
                Description = "Is Correction",
                Type = BoFieldTypes.db_Alpha,
                DefaultValue = "N",
                EditSize = 1
            };
            pfIsCorrectionField.ValidValuesMD.Add("Y", "Yes");
            pfIsCorrectionField.ValidValuesMD.Add("N", "No");
            list.Add(pfIsCorrectionField);
            // Typed as IUDOField rather than var. This makes no difference to the call below,
            // because the list already holds IUDOField.
            IUDOField pfRemarksField = new UDOTableField
            {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo
            };
            list.Add(pfRemarksField);
            return list;
        }
        /// <summary>
        /// Picks 12 columns for the find dialog. Three are system columns named without a prefix,
        /// and the rest are user fields written as "U_" plus the field Name from GetHeaderColumns.
        /// Renaming a header field means changing its alias here too, or the find column no longer
        /// matches a field.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var list = new List<IUDOFindColumn>();
            var pfDocEntryColumn = new UDOFindColumn()
            {
                ColumnAlias = "DocEntry",
                ColumnDescription = "Document ID"
            };
            list.Add(pfDocEntryColumn);
            var pfSeriesColumn = new UDOFindColumn()
            {
                ColumnAlias = "Series",
                ColumnDescription = "Series"
            };
            list.Add(pfSeriesColumn);
            var pfDocNumColumn = new UDOFindColumn()
            {
                ColumnAlias = "DocNum",
                ColumnDescription = "Document No."
            };
            list.Add(pfDocNumColumn);
            // Alias U_MICode pairs with the "MICode" field. The same pairing holds for the other
            // U_ aliases below.
            var pfMICodeColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_MICode",
                ColumnDescription = "MI Code"
            };
            list.Add(pfMICodeColumn);
            var pfEntryTypeColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_EntryType",
                ColumnDescription = "Entry Type"
            };
            list.Add(pfEntryTypeColumn);
            var pfReadingColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_Reading",
                ColumnDescription = "Reading Value"
            };
            list.Add(pfReadingColumn);
            var pfMaintenanceOrderColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_MaintenanceOrder",
                ColumnDescription = "Maintenance Order"
            };
            list.Add(pfMaintenanceOrderColumn);
            var pfDateColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_Date",
                ColumnDescription = "Date"
            };
            list.Add(pfDateColumn);
            var pfPhysicalMIcodeColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_PhysicalMICode",
                ColumnDescription = "Physical Meter MI Code"
            };
            list.Add(pfPhysicalMIcodeColumn);
            var pfMeterColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_Meter",
                ColumnDescription = "Meter"
            };
            list.Add(pfMeterColumn);
            var pfMeterTypeColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_MeterType",
                ColumnDescription = "Meter Type"
            };
            list.Add(pfMeterTypeColumn);
            var pfStatusColumn = new UDOFindColumn()
            {
                ColumnAlias = "U_Status",
                ColumnDescription = "Status"
            };
            list.Add(pfStatusColumn);
            return list;
        }
        /// <summary>
        /// Returns an empty list, so no unique key or index is declared on the header table.
        /// Nothing here stops two headers from sharing the same values.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }
    }

}
