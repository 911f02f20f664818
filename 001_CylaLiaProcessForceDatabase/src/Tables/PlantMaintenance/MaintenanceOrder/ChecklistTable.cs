/*
 * Describes a SAP Business One document-lines user table for checklist rows and registers it as
 * the lines table of a user-defined object. CreateUDOTable gets the field list from
 * CreateFieldsForTable and an empty key list from CreateKeysCollection, wraps both in a UDOTable
 * of type bott_DocumentLines, then sets the registration name, code and capability flags. The
 * fields cover the task line and sequence, the checkpoint itself, meter reading and inspection
 * results, follow-up data and copies of order status and priority. Coded fields carry fixed
 * valid-value lists, and each has an edit size equal to its code length and a default taken from
 * that list.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(TableInstallOrder.AfterAMTR)] 
    public partial class ChecklistTable : UDOManager
    {
        /// <summary>
        /// Holds no state of its own; the connection is handed unchanged to UDOManager.
        /// </summary>
        public ChecklistTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the whole table description in a fixed order: fields first, because UDOTable
        /// takes them in its constructor, then registration, then the flags, all on the same object
        /// that is returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // bott_DocumentLines makes this a lines table, so each row belongs to a header
            // document instead of standing alone.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, CreateKeysCollection());
            // Name and code both come from the class's TableName and ObjectCode members, so the
            // registered object matches the table built here.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;

            // Logging and deletion are on; find, archive, cancel, close, default form and year
            // transfer are off. Changing any flag changes what the registered object supports.
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // History rows for these lines go to DORBEFEN_AMTR2, so the name must stay in step with
            // the header's archive numbering.
            table.ArchiveTableName = "DORBEFEN_AMTR2";

            return table;
        }
        /// <summary>
        /// Empty override, so this table sets no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a fresh list on each call. Fields reach UDOTable in the order they are added
        /// here.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // Numeric with edit size 11, so it holds whole numbers of up to 11 digits.
            var TaskLineNum = new UDOTableField()
            {
                Name = "TaskLineNum",
                Description = "Task Line No.",
                Type = BoFieldTypes.db_Numeric,
                EditSize = 11
            };
            fields.Add(TaskLineNum);

            // No EditSize is set, so UDOTableField decides the numeric width.
            var Sequence = new UDOTableField()
            {
                Name = "Sequence",
                Description = "Sequence",
                Type = BoFieldTypes.db_Numeric
            };
            fields.Add(Sequence);

            var CheckCode = new UDOTableField()
            {
                Name = "CheckCode",
                Description = "Checkpoint Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(CheckCode);

            var CheckScope = new UDOTableField()
            {
                Name = "CheckScope",
                Description = "Check Scope",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250,
            };
            fields.Add(CheckScope);

            // The local variable is named Type, but inside the initializer the Type property still
            // takes BoFieldTypes.db_Alpha.
            var Type = new UDOTableField()
            {
                Name = "Type",
                Description = "Type",
                Type = BoFieldTypes.db_Alpha,
            };
            // Each ValidValuesMD entry pairs a stored code with its label. All six codes are two
            // characters, which is why EditSize is 2, and the default CI is one of them.
            Type.ValidValuesMD.Add("CI", "Checklist Item");
            Type.ValidValuesMD.Add("QS", "Question");
            Type.ValidValuesMD.Add("QN", "Quantitative");
            Type.ValidValuesMD.Add("QL", "Qualitative");
            Type.ValidValuesMD.Add("IN", "Inspection");
            Type.ValidValuesMD.Add("MR", "Meter Reading");
            Type.EditSize = 2;
            Type.DefaultValue = "CI";
            fields.Add(Type);

            var RequiredEntry = new UDOTableField()
            {
                Name = "RequiredEntry",
                Description = "Required Entry",
                Type = BoFieldTypes.db_Alpha,
            };
            // Same Y/N pattern as Done, FollowUp and Completed: EditSize 1 fits the one-letter
            // codes, and the default N means a new row starts unset.
            RequiredEntry.ValidValuesMD.Add("Y", "Yes");
            RequiredEntry.ValidValuesMD.Add("N", "No");
            RequiredEntry.EditSize = 1;
            RequiredEntry.DefaultValue = "N";
            fields.Add(RequiredEntry);

            var Done = new UDOTableField()
            {
                Name = "Done",
                Description = "Done",
                Type = BoFieldTypes.db_Alpha,
            };
            Done.ValidValuesMD.Add("Y", "Yes");
            Done.ValidValuesMD.Add("N", "No");
            Done.EditSize = 1;
            Done.DefaultValue = "N";
            fields.Add(Done);

            var MeterType = new UDOTableField()
            {
                Name = "MeterType",
                Description = "Meter Type",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(MeterType);

            var ReadingDocNo = new UDOTableField()
            {
                Name = "ReadingDocNo",
                Description = "Reading Document No.",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            fields.Add(ReadingDocNo);

            var Findings = new UDOTableField()
            {
                Name = "Findings",
                Description = "Findings",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(Findings);

            var MICode = new UDOTableField()
            {
                Name = "MICode",
                Description = "Maintainable Item Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(MICode);

            var FollowUp = new UDOTableField()
            {
                Name = "FollowUp",
                Description = "Follow-up",
                Type = BoFieldTypes.db_Alpha,
            };
            FollowUp.ValidValuesMD.Add("Y", "Yes");
            FollowUp.ValidValuesMD.Add("N", "No");
            FollowUp.EditSize = 1;
            FollowUp.DefaultValue = "N";
            fields.Add(FollowUp);

            // Memo type gets no EditSize, so this long text is not held to an alphanumeric width.
            var MemoFollowUp = new UDOTableField()
            {
                Name = "MemoFollowUp",
                Description = "Memo Follow Up",
                Type = BoFieldTypes.db_Memo,
            };
            fields.Add(MemoFollowUp);

            // Width 1 with default H, but no valid-value list, so any single character can be
            // stored here.
            var SourceFollowUp = new UDOTableField()
            {
                Name = "SourceFollowUp",
                Description = "Source of Follow-up",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 1,
                DefaultValue = "H"
            };
            fields.Add(SourceFollowUp);

            var Remarks = new UDOTableField()
            {
                Name = "Remarks",
                Description = "Remarks",
                Type = BoFieldTypes.db_Memo,
            };
            fields.Add(Remarks);
            
            var AspectPointId = new UDOTableField()
            {
                Name = "AspectPointId",
                Description = "Aspect Point Id",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(AspectPointId);

            var AspectPointDescription = new UDOTableField()
            {
                Name = "AspectPointDescription",
                Description = "Aspect Point Description",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            };
            fields.Add(AspectPointDescription);

            var MethodCode = new UDOTableField()
            {
                Name = "MethodCode",
                Description = "Method Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(MethodCode);

            var Condition = new UDOTableField()
            {
                Name = "Condition",
                Description = "Condition",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(Condition);

            // Float with the measurement subtype, so SAP Business One applies its measurement
            // decimal setting to this value.
            var EMReading = new UDOTableField()
            {
                Name = "EMReading",
                Description = "EM Reading",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            fields.Add(EMReading);

            var MRStatus = new UDOTableField()
            {
                Name = "MRStatus",
                Description = "Meter Reading Status",
                Type = BoFieldTypes.db_Alpha,
            };
            // Five two-character meter-reading states; a new row defaults to ST.
            MRStatus.ValidValuesMD.Add("ST", "Started");
            MRStatus.ValidValuesMD.Add("CA", "Calculated");
            MRStatus.ValidValuesMD.Add("PR", "Propagated");
            MRStatus.ValidValuesMD.Add("CL", "Closed");
            MRStatus.ValidValuesMD.Add("CN", "Canceled");
            MRStatus.EditSize = 2;
            MRStatus.DefaultValue = "ST";
            fields.Add(MRStatus);

            var InspectionDocNo = new UDOTableField()
            {
                Name = "InspectionDocNo",
                Description = "Inspection Document No.",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 50
            };
            fields.Add(InspectionDocNo);

            var InspectionValue = new UDOTableField()
            {
                Name = "InspectionValue",
                Description = "Inspection Value",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Measurement
            };
            fields.Add(InspectionValue);

            // Unlike MRStatus, only two states exist here, Started and Closed, with ST as the
            // default.
            var InspStatus = new UDOTableField()
            {
                Name = "InspStatus",
                Description = "Inspection Status",
                Type = BoFieldTypes.db_Alpha,
            };
            InspStatus.ValidValuesMD.Add("ST", "Started");
            InspStatus.ValidValuesMD.Add("CL", "Closed");
            InspStatus.EditSize = 2;
            InspStatus.DefaultValue = "ST";
            fields.Add(InspStatus);

            var TemplateMO = new UDOTableField()
            {
                Name = "TemplateMO",
                Description = "Template MO",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(TemplateMO);

            var MainOrderStatus = new UDOTableField()
            {
                Name = "MainOrderStatus",
                Description = "Maintenance Order Status",
                Type = BoFieldTypes.db_Alpha,
            };
            // Ten two-character order states. The default is WR rather than NO, so a new row
            // starts as a work request rather than not set.
            MainOrderStatus.ValidValuesMD.Add("NO", "NotSet");
            MainOrderStatus.ValidValuesMD.Add("WR", "WorkRequest");
            MainOrderStatus.ValidValuesMD.Add("NS", "NotScheduled");
            MainOrderStatus.ValidValuesMD.Add("SC", "Scheduled");
            MainOrderStatus.ValidValuesMD.Add("RL", "Released");
            MainOrderStatus.ValidValuesMD.Add("ST", "Started");
            MainOrderStatus.ValidValuesMD.Add("ON", "OnHold");
            MainOrderStatus.ValidValuesMD.Add("FN", "Finished");
            MainOrderStatus.ValidValuesMD.Add("CL", "Closed");
            MainOrderStatus.ValidValuesMD.Add("CN", "Cancelled");
            MainOrderStatus.EditSize = 2;
            MainOrderStatus.DefaultValue = "WR";
            fields.Add(MainOrderStatus);

            // Default L with width 100 and no valid-value list, so priority is free text up to 100
            // characters.
            var MainOrderPriority = new UDOTableField()
            {
                Name = "MainOrderPriority",
                Description = "Maintenance Order Priority",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100,
                DefaultValue = "L"
            };
            fields.Add(MainOrderPriority);

            var MainOrderDocument = new UDOTableField()
            {
                Name = "MainOrderDocument",
                Description = "Maintenence Order Document",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            fields.Add(MainOrderDocument);

            var ConfidenceRating = new UDOTableField()
            {
                Name = "ConfidenceRating",
                Description = "Confidence Rating",
                Type = BoFieldTypes.db_Alpha,
            };
            // Three one-letter ratings with default V, so a new reading counts as valid until it
            // is changed.
            ConfidenceRating.ValidValuesMD.Add("V", "Valid");
            ConfidenceRating.ValidValuesMD.Add("I", "Invalid");
            ConfidenceRating.ValidValuesMD.Add("D", "Discontinuity");
            ConfidenceRating.EditSize = 1;
            ConfidenceRating.DefaultValue = "V";
            fields.Add(ConfidenceRating);

            var Completed = new UDOTableField()
            {
                Name = "Completed",
                Description = "Completed",
                Type = BoFieldTypes.db_Alpha,
            };
            Completed.ValidValuesMD.Add("Y", "Yes");
            Completed.ValidValuesMD.Add("N", "No");
            Completed.EditSize = 1;
            Completed.DefaultValue = "N";
            fields.Add(Completed);

            // The list holds 29 fields in the order added above.
            return fields;
        }

        /// <summary>
        /// Returns an empty list, so UDOTable receives no extra keys for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
