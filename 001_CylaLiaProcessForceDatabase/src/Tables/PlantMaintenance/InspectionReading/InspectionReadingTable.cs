/*
 * Declares, through the SAP Business One DI API, a document-type user-defined object that stores
 * inspection readings as header-only records. CreateUDOTable builds the object from three private
 * builders: GetHeaderColumns for the user fields, GetFindColumns for the Find dialog columns and
 * GetHeaderKeys for the key list. It then adds the registration flags and a permission tree.
 * SetChildTables adds nothing, so each reading, including its maintenance order checkpoint line
 * number, is a single header row. The class keeps no state of its own, and the builders return new
 * lists on every call.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.InspectionReading
{
    [TableInstall]
    public partial class InspectionReadingTable : UDOManager
    {
        /// <summary>
        /// Only hands the connection to UDOManager; no fields of this class depend on it.
        /// </summary>
        public InspectionReadingTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the complete object definition in two steps: first the authorization entry for
        /// the document's form, then the UDOTable that receives that entry inside its
        /// Authorizations property.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Holds exactly one entry, because the object is exposed through a single document
            // form.
            List<DocumentAuthorizationInfo> forms = new List<DocumentAuthorizationInfo>();
            // The form entry goes under the "DORBEFEN_PMAINT" authorization node and is tied to this
            // object through ObjectCode. If the object code changes, the permission no longer
            // applies to this document.
            forms.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMAINT", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // The bott_Document type makes SAP add the standard document columns, such as
            // DocEntry, DocNum and Series, next to the user fields. That is why GetFindColumns can
            // list those three without a U_ prefix. GetHeaderKeys returns an empty list, so no
            // extra key is created.
            IUDOTable table = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_Document, GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                ManageSeries = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tYES,
                CanDelete = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, forms),

            };
            return table;
        }

        /// <summary>
        /// Left empty on purpose: the object has no child (line) tables. Adding one here would turn
        /// the header-only record into a header/lines document.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns the user fields in the order they are added. Names are given without a prefix,
        /// and SAP stores each one as U_&lt;Name&gt;, which is the alias GetFindColumns must use.
        /// For alpha fields, SetEditSize is the maximum number of characters that can be stored.
        /// Every coded field sets that size to the exact length of its codes.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> columns = new List<IUDOField>();

            var mICode = new UDOTableField();
            mICode.SetName("MICode");
            mICode.SetDescription("MI Code");
            mICode.SetType(BoFieldTypes.db_Alpha);
            // Sized for codes of up to 100 characters. Longer values will not fit in the column.
            mICode.SetEditSize(100);
            columns.Add(mICode);

            var value = new UDOTableField();
            value.SetName("Value");
            value.SetDescription("Reading Value");
            // The measurement subtype makes SAP treat the float as a measured quantity. Its unit
            // is not part of the value and is stored separately in UoM.
            value.SetType(BoFieldTypes.db_Float);
            value.SetSubType(BoFldSubTypes.st_Measurement);
            columns.Add(value);

            var confirmZero = new UDOTableField();
            confirmZero.SetName("ConfirmZero");
            confirmZero.SetDescription("Confirm Zero");
            confirmZero.SetType(BoFieldTypes.db_Alpha);
            // The valid values restrict input to Y or N, and the edit size of 1 matches those
            // one-letter codes. RequiredEntry, Done and FollowUp repeat the same Yes/No pattern
            // with N as the default.
            confirmZero.ValidValuesMD.Add("Y", "Yes");
            confirmZero.ValidValuesMD.Add("N", "No");
            confirmZero.SetEditSize(1);
            confirmZero.DefaultValue = "N";
            columns.Add(confirmZero);

            var maintenanceOrderId = new UDOTableField();
            maintenanceOrderId.SetName("MaintenanceOrder");
            maintenanceOrderId.SetDescription("Maintenance Order");
            // The order reference is stored as text of at most 11 characters rather than as a
            // number. FollowUpMaintenanceOrder uses the same type and size.
            maintenanceOrderId.SetType(BoFieldTypes.db_Alpha);
            maintenanceOrderId.SetEditSize(11);
            columns.Add(maintenanceOrderId);

            var mesIPCode = new UDOTableField();
            mesIPCode.SetName("MESIPCode");
            mesIPCode.SetDescription("MES Inspection Point Code");
            mesIPCode.SetType(BoFieldTypes.db_Alpha);
            mesIPCode.SetEditSize(50);
            columns.Add(mesIPCode);

            var maintenanceOrderCheckpointLineNumber = new UDOTableField();
            maintenanceOrderCheckpointLineNumber.SetName("MaintenanceOrderCheckpointLineNum");
            maintenanceOrderCheckpointLineNumber.SetDescription("Maintenance Order Checkpoin Line Numer");
            // Unlike the order references, this line number is numeric and has a size of 11.
            maintenanceOrderCheckpointLineNumber.SetType(BoFieldTypes.db_Numeric);
            maintenanceOrderCheckpointLineNumber.SetEditSize(11);
            columns.Add(maintenanceOrderCheckpointLineNumber);

            var followUpMaintenanceOrderId = new UDOTableField();
            followUpMaintenanceOrderId.SetName("FollowUpMaintenanceOrder");
            followUpMaintenanceOrderId.SetDescription("Follow-Up Maintenance Order");
            followUpMaintenanceOrderId.SetType(BoFieldTypes.db_Alpha);
            followUpMaintenanceOrderId.SetEditSize(11);
            columns.Add(followUpMaintenanceOrderId);

            var date = new UDOTableField();
            date.SetName("Date");
            date.SetDescription("Date");
            // Date and Time are separate db_Date fields. The st_Time subtype on the second makes
            // it hold only a time of day, so a full timestamp needs both fields.
            date.SetType(BoFieldTypes.db_Date);
            columns.Add(date);

            var time = new UDOTableField();
            time.SetName("Time");
            time.SetDescription("Time");
            time.SetType(BoFieldTypes.db_Date);
            time.SetSubType(BoFldSubTypes.st_Time);
            columns.Add(time);

            var aspectPointId = new UDOTableField();
            aspectPointId.SetName("AspectPointId");
            aspectPointId.SetDescription("Aspect Point Id");
            aspectPointId.SetType(BoFieldTypes.db_Alpha);
            aspectPointId.SetEditSize(100);
            columns.Add(aspectPointId);

            var uoM = new UDOTableField();
            uoM.SetName("UoM");
            uoM.SetDescription("Unit of mesure");
            uoM.SetType(BoFieldTypes.db_Alpha);
            uoM.SetEditSize(50);
            columns.Add(uoM);

            var status = new UDOTableField();
            status.SetName("Status");
            status.SetDescription("Status");
            status.SetType(BoFieldTypes.db_Alpha);
            // Only ST and CL are accepted, and new readings start as ST. Any additional status
            // code must stay two characters long to fit the edit size of 2.
            status.ValidValuesMD.Add("ST", "Started");
            status.ValidValuesMD.Add("CL", "Closed");
            status.SetEditSize(2);
            status.DefaultValue = "ST";
            columns.Add(status);

            var checkCode = new UDOTableField();
            checkCode.SetName("CheckCode");
            checkCode.SetDescription("Checkpoint Code");
            checkCode.SetType(BoFieldTypes.db_Alpha);
            checkCode.SetEditSize(100);
            columns.Add(checkCode);

            var checkScope = new UDOTableField();
            checkScope.SetName("CheckScope");
            checkScope.SetDescription("Check Scope");
            checkScope.SetType(BoFieldTypes.db_Alpha);
            // Allows up to 250 characters, the longest alpha field in this object.
            checkScope.SetEditSize(250);
            columns.Add(checkScope);

            var checkpointType = new UDOTableField();
            checkpointType.SetName("CheckpointType");
            checkpointType.SetDescription("Checkpoint Type");
            checkpointType.SetType(BoFieldTypes.db_Alpha);
            // Five checkpoint types are allowed, each a two-letter code that fits the edit size of
            // 2. The default is CI.
            checkpointType.ValidValuesMD.Add("CI", "Checklist Item");
            checkpointType.ValidValuesMD.Add("QS", "Question");
            checkpointType.ValidValuesMD.Add("QN", "Quantitative");
            checkpointType.ValidValuesMD.Add("QL", "Qualitative");
            checkpointType.ValidValuesMD.Add("IN", "Inspection");
            checkpointType.SetEditSize(2);
            checkpointType.DefaultValue = "CI";
            columns.Add(checkpointType);

            var findCode = new UDOTableField();
            findCode.SetName("FindCode");
            findCode.SetDescription("Finding Code");
            findCode.SetType(BoFieldTypes.db_Alpha);
            findCode.SetEditSize(100);
            columns.Add(findCode);

            var requiredEntry = new UDOTableField();
            requiredEntry.SetName("RequiredEntry");
            requiredEntry.SetDescription("Required Entry");
            requiredEntry.SetType(BoFieldTypes.db_Alpha);
            requiredEntry.ValidValuesMD.Add("Y", "Yes");
            requiredEntry.ValidValuesMD.Add("N", "No");
            requiredEntry.SetEditSize(1);
            requiredEntry.DefaultValue = "N";
            columns.Add(requiredEntry);

            var done = new UDOTableField();
            done.SetName("Done");
            done.SetDescription("Done");
            done.SetType(BoFieldTypes.db_Alpha);
            done.ValidValuesMD.Add("Y", "Yes");
            done.ValidValuesMD.Add("N", "No");
            done.SetEditSize(1);
            done.DefaultValue = "N";
            columns.Add(done);

            var followUp = new UDOTableField();
            followUp.SetName("FollowUp");
            followUp.SetDescription("Follow-up");
            followUp.SetType(BoFieldTypes.db_Alpha);
            followUp.ValidValuesMD.Add("Y", "Yes");
            followUp.ValidValuesMD.Add("N", "No");
            followUp.SetEditSize(1);
            followUp.DefaultValue = "N";
            columns.Add(followUp);

            var sourceFollowUp = new UDOTableField();
            sourceFollowUp.SetName("SourceFollowUp");
            sourceFollowUp.SetDescription("Source of Follow-up");
            // No valid values are declared, so any single character is accepted. Only the default
            // H is set.
            sourceFollowUp.SetType(BoFieldTypes.db_Alpha);
            sourceFollowUp.SetEditSize(1);
            sourceFollowUp.DefaultValue = "H";
            columns.Add(sourceFollowUp);

            var critical = new UDOTableField();
            critical.SetName("Critical");
            critical.SetDescription("Critical Type");
            critical.SetType(BoFieldTypes.db_Alpha);
            // Seven two-letter codes are allowed, with NO as the default. Each other code pairs
            // Min or Max with a Standard, Preventive or Extreme maintenance order.
            critical.ValidValuesMD.Add("NO", "No Selected");
            critical.ValidValuesMD.Add("MS", "Min Standard MO");
            critical.ValidValuesMD.Add("MP", "Min Preventive MO");
            critical.ValidValuesMD.Add("MX", "Min Extreme MO");
            critical.ValidValuesMD.Add("XS", "Max Standard MO");
            critical.ValidValuesMD.Add("XP", "Max Preventive MO");
            critical.ValidValuesMD.Add("XX", "Max Extreme MO");
            critical.SetEditSize(2);
            critical.DefaultValue = "NO";
            columns.Add(critical);

            var templateMainOrder = new UDOTableField();
            templateMainOrder.SetName("TemplateMainOrder");
            templateMainOrder.SetDescription("Template Maintenance Order");
            templateMainOrder.SetType(BoFieldTypes.db_Alpha);
            templateMainOrder.SetEditSize(100);
            columns.Add(templateMainOrder);

            var mainOrderStatus = new UDOTableField();
            mainOrderStatus.SetName("MainOrderStatus");
            mainOrderStatus.SetDescription("Maintenance Order Status");
            mainOrderStatus.SetType(BoFieldTypes.db_Alpha);
            // Ten order-status codes are allowed. The default is WR rather than the first listed
            // value, NO, so a new reading starts at WorkRequest.
            mainOrderStatus.ValidValuesMD.Add("NO", "NotSet");
            mainOrderStatus.ValidValuesMD.Add("WR", "WorkRequest");
            mainOrderStatus.ValidValuesMD.Add("NS", "NotScheduled");
            mainOrderStatus.ValidValuesMD.Add("SC", "Scheduled");
            mainOrderStatus.ValidValuesMD.Add("RL", "Released");
            mainOrderStatus.ValidValuesMD.Add("ST", "Started");
            mainOrderStatus.ValidValuesMD.Add("ON", "OnHold");
            mainOrderStatus.ValidValuesMD.Add("FN", "Finished");
            mainOrderStatus.ValidValuesMD.Add("CL", "Closed");
            mainOrderStatus.ValidValuesMD.Add("CN", "Cancelled");
            mainOrderStatus.SetEditSize(2);
            mainOrderStatus.DefaultValue = "WR";
            columns.Add(mainOrderStatus);

            var mainOrderPriority = new UDOTableField();
            mainOrderPriority.SetName("MainOrderPriority");
            mainOrderPriority.SetDescription("Maintenance Order Priority");
            // No valid values are declared, so any text up to 100 characters is accepted, with L
            // as the default.
            mainOrderPriority.SetType(BoFieldTypes.db_Alpha);
            mainOrderPriority.SetEditSize(100);
            mainOrderPriority.DefaultValue = "L";
            columns.Add(mainOrderPriority);

            var memo = new UDOTableField();
            memo.SetName("Memo");
            memo.SetDescription("Memo");
            // Memo fields take no edit size and allow longer free text than the alpha fields.
            // Remarks is defined the same way.
            memo.SetType(BoFieldTypes.db_Memo);
            columns.Add(memo);

            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            columns.Add(remarks);

            return columns;
        }

        /// <summary>
        /// Lists the columns the Find dialog shows and searches on, in display order. Aliases are
        /// database column names: the system document columns go by their plain names, and user
        /// fields need the U_ prefix added to the name given in GetHeaderColumns. Value, Time, UoM,
        /// Status, CheckScope, Memo, Remarks and the other fields not listed here cannot be
        /// searched.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            // DocEntry, Series and DocNum exist only because the object is a document type. They
            // have no definition in GetHeaderColumns.
            var docEntry = new UDOFindColumn();
            docEntry.SetColumnAlias("DocEntry");
            docEntry.SetColumnDescription("Document ID");
            findColumns.Add(docEntry);

            var series = new UDOFindColumn();
            series.SetColumnAlias("Series");
            series.SetColumnDescription("Series");
            findColumns.Add(series);

            var docNum = new UDOFindColumn();
            docNum.SetColumnAlias("DocNum");
            docNum.SetColumnDescription("Document No.");
            findColumns.Add(docNum);

            var mICode = new UDOFindColumn();
            // Must match the MICode field's stored name exactly, U_ prefix included; a mismatch
            // leaves the column unresolved.
            mICode.SetColumnAlias("U_MICode");
            mICode.SetColumnDescription("MI Code");
            findColumns.Add(mICode);

            var maintenanceOrder = new UDOFindColumn();
            maintenanceOrder.SetColumnAlias("U_MaintenanceOrder");
            maintenanceOrder.SetColumnDescription("Maintenance Order");
            findColumns.Add(maintenanceOrder);

            var mESIPCode = new UDOFindColumn();
            mESIPCode.SetColumnAlias("U_MESIPCode");
            mESIPCode.SetColumnDescription("MES Inspection Point Code");
            findColumns.Add(mESIPCode);

            var date = new UDOFindColumn();
            date.SetColumnAlias("U_Date");
            date.SetColumnDescription("Date");
            findColumns.Add(date);

            var aspectPoint = new UDOFindColumn();
            aspectPoint.SetColumnAlias("U_AspectPointId");
            aspectPoint.SetColumnDescription("Aspect Point");
            findColumns.Add(aspectPoint);

            var checkCode = new UDOFindColumn();
            checkCode.SetColumnAlias("U_CheckCode");
            checkCode.SetColumnDescription("Checkpoint Code");
            findColumns.Add(checkCode);

            var checkpointType = new UDOFindColumn();
            checkpointType.SetColumnAlias("U_CheckpointType");
            checkpointType.SetColumnDescription("Checkpoint Type");
            findColumns.Add(checkpointType);

            var findCode = new UDOFindColumn();
            findCode.SetColumnAlias("U_FindCode");
            findCode.SetColumnDescription("Finding Code");
            findColumns.Add(findCode);

            var requiredEntry = new UDOFindColumn();
            requiredEntry.SetColumnAlias("U_RequiredEntry");
            requiredEntry.SetColumnDescription("Required Entry");
            findColumns.Add(requiredEntry);

            var done = new UDOFindColumn();
            done.SetColumnAlias("U_Done");
            done.SetColumnDescription("Done");
            findColumns.Add(done);

            var followUp = new UDOFindColumn();
            followUp.SetColumnAlias("U_FollowUp");
            followUp.SetColumnDescription("Follow-up");
            findColumns.Add(followUp);

            var critical = new UDOFindColumn();
            // The description here is the shorter "Critical", while the field itself is described
            // as "Critical Type".
            critical.SetColumnAlias("U_Critical");
            critical.SetColumnDescription("Critical");
            findColumns.Add(critical);

            var templateMainOrder = new UDOFindColumn();
            templateMainOrder.SetColumnAlias("U_TemplateMainOrder");
            templateMainOrder.SetColumnDescription("Template Maintenance Order");
            findColumns.Add(templateMainOrder);

            var mainOrderStatus = new UDOFindColumn();
            mainOrderStatus.SetColumnAlias("U_MainOrderStatus");
            mainOrderStatus.SetColumnDescription("Maintenance Order Status");
            findColumns.Add(mainOrderStatus);

            var mainOrderPriority = new UDOFindColumn();
            mainOrderPriority.SetColumnAlias("U_MainOrderPriority");
            mainOrderPriority.SetColumnDescription("Maintenance Order Priority");
            findColumns.Add(mainOrderPriority);

            return findColumns;
        }

        /// <summary>
        /// Returns an empty list, so no unique or secondary keys are defined. Duplicate readings
        /// with identical field values can therefore be saved, and each record is told apart only
        /// by its DocEntry.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
