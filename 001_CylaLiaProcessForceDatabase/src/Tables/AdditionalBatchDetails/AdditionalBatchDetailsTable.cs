/*
 * Defines the SAP Business One master-data user table that stores extra details for each batch,
 * keyed by item code and system number. It also registers that table as a user-defined object with
 * two child tables. CreateUDOTable collects the header fields, find columns and a unique key from
 * the private builders and passes them to UDOTable. It then sets the object's capabilities, its
 * archive table and its authorization tree. The field names given to SetName appear again with a
 * "U_" prefix in the find column aliases and without it in the key, so renaming a field means
 * changing all three places.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.AdditionalBatchDetails
{
    [TableInstall]
    public partial class AdditionalBatchDetailsTable : UDOManager
    {
        public AdditionalBatchDetailsTable(IUIDIConnection connection)
            : base(connection)
        { }

        protected override IUDOTable CreateUDOTable()
        {
            // The list holds a single permission entry and is handed to AuthorizationUDO at the
            // end of this method, so it must be complete before that call.
            var auth = new List<DocumentAuthorizationInfo>();
            // Authorization entry for this object, placed under "DORBEFEN_STOCKM" with full/read/none
            // options. The array names the object codes this permission covers.
            auth.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, "DORBEFEN_STOCKM", BoUPTOptions.bou_FullReadNone, 3, new string[] { "DORBEFEN_AdtBtch" }));

            var fields = CreateFieldsForHeaderTable();
            var findColumns = CreateFindColumnsList();

            // bott_MasterData makes this a master-data table, and this constructor call also takes
            // the key list from CreateKeys to enforce uniqueness.
            IUDOTable table = new UDOTable(fields, findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());

            //UDO
            table.RegisteredUDOName = HEADER_TABLE_NAME;
            table.RegisteredUDOCode = OBJECT_CODE;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanClose = BoYesNoEnum.tYES;
            // This object asks for a default form and allows year transfer, while ActionFactsTable
            // turns both off.
            table.CanCreateDefaultForm = BoYesNoEnum.tYES;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tYES;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanYearTransfer = BoYesNoEnum.tYES;
            // Archived rows go to ARCHIVE_TABLE_NAME, and this setting matters only because
            // CanArchive is on.
            table.ArchiveTableName = ARCHIVE_TABLE_NAME;

            // Places the entry list built above under a "CT_ProcessForce" category labelled
            // "Process Force", using the same full/read/none options.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, auth);

            return table;
        }

        /// <summary>
        /// Builds twelve find columns, each aliased as "U_" plus a field name from
        /// CreateFieldsForHeaderTable. The descriptions here are display labels and can differ from
        /// the field descriptions: U_ExpiryDate shows as "Shelf Life Date", while the field itself
        /// says "Expiry Date". Header fields such as SupNumber, Status and Remarks get no find
        /// column, so they cannot be searched.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var findColumns = new List<IUDOFindColumn>();

            var itemCode = new UDOFindColumn();
            itemCode.SetColumnAlias("U_ItemCode");
            itemCode.SetColumnDescription("Item Code");
            findColumns.Add(itemCode);

            var sysNumber = new UDOFindColumn();
            sysNumber.SetColumnAlias("U_SysNumber");
            sysNumber.SetColumnDescription("System Number");
            findColumns.Add(sysNumber);

            var vndDate = new UDOFindColumn();
            vndDate.SetColumnAlias("U_VndDate");
            vndDate.SetColumnDescription("Vendor Manufacturing Date");
            findColumns.Add(vndDate);

            var expData = new UDOFindColumn();
            expData.SetColumnAlias("U_ExpiryDate");
            expData.SetColumnDescription("Shelf Life Date");
            findColumns.Add(expData);

            var expTime = new UDOFindColumn();
            expTime.SetColumnAlias("U_ExpiryTime");
            expTime.SetColumnDescription("Shelf Life Time");
            findColumns.Add(expTime);

            var consDate = new UDOFindColumn();
            consDate.SetColumnAlias("U_ConsDate");
            consDate.SetColumnDescription("Cosnume by Date");
            findColumns.Add(consDate);

            var lstInDate = new UDOFindColumn();
            lstInDate.SetColumnAlias("U_LstInDate");
            lstInDate.SetColumnDescription("Last Inspection Date");
            findColumns.Add(lstInDate);

            var inDate = new UDOFindColumn();
            inDate.SetColumnAlias("U_InDate");
            inDate.SetColumnDescription("Inspection Date");
            findColumns.Add(inDate);

            var nxtInDate = new UDOFindColumn();
            nxtInDate.SetColumnAlias("U_NxtInDate");
            nxtInDate.SetColumnDescription("Next Inspection Date");
            findColumns.Add(nxtInDate);

            var wExDate = new UDOFindColumn();
            wExDate.SetColumnAlias("U_WExDate");
            wExDate.SetColumnDescription("Warning Prior Expiry Date");
            findColumns.Add(wExDate);

            var distNumber = new UDOFindColumn();
            distNumber.SetColumnAlias("U_DistNumber");
            distNumber.SetColumnDescription("Batch");
            findColumns.Add(distNumber);

            var wCoDate = new UDOFindColumn();
            wCoDate.SetColumnAlias("U_WCoDate");
            wCoDate.SetColumnDescription("Warning Prior Consume by Date");
            findColumns.Add(wCoDate);

            return findColumns;
        }

        /// <summary>
        /// Creates one unique index named "Index" over ItemCode and SysNumber, so the table can
        /// hold only one detail row for each item and system-number pair. The key lists the bare
        /// field names, without the "U_" prefix used by the find columns.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            var unique = new UDOTableKey("Index", HEADER_TABLE_NAME, new string[] { "ItemCode", "SysNumber" });
            unique.Unique = BoYesNoEnum.tYES;
            keys.Add(unique);

            return keys;
        }

        /// <summary>
        /// Builds thirty header columns in this order. Alpha columns get a maximum length through
        /// SetEditSize, numeric columns get a digit width, and every date column uses 10.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            // ItemCode and SysNumber make up the unique key from CreateKeys, so their names must
            // stay in step with that key and with the find columns.
            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            var sysNumber = new UDOTableField();
            sysNumber.SetName("SysNumber");
            sysNumber.SetDescription("System Number");
            sysNumber.SetType(BoFieldTypes.db_Numeric);
            sysNumber.SetEditSize(10);
            fields.Add(sysNumber);

            var vndDate = new UDOTableField();
            vndDate.SetName("VndDate");
            vndDate.SetDescription("Vendors Manufacturing Date");
            vndDate.SetType(BoFieldTypes.db_Date);
            vndDate.SetEditSize(10);
            fields.Add(vndDate);

            var expData = new UDOTableField();
            expData.SetName("ExpiryDate");
            expData.SetDescription("Expiry Date");
            expData.SetType(BoFieldTypes.db_Date);
            expData.SetEditSize(10);
            fields.Add(expData);

            // Uses the date type with the time subtype, so this column holds a time of day to go
            // with ExpiryDate, in the same way as Time in ActionFactsTable.
            var expTime = new UDOTableField();
            expTime.SetName("ExpiryTime");
            expTime.SetDescription("Expiry Time");
            expTime.SetType(BoFieldTypes.db_Date);
            expTime.SetSubType(BoFldSubTypes.st_Time);
            expTime.SetEditSize(10);
            fields.Add(expTime);

            var consDate = new UDOTableField();
            consDate.SetName("ConsDate");
            consDate.SetDescription("Consume by Date");
            consDate.SetType(BoFieldTypes.db_Date);
            consDate.SetEditSize(10);
            fields.Add(consDate);

            var supNumber = new UDOTableField();
            supNumber.SetName("SupNumber");
            supNumber.SetDescription("Supplier Batch");
            supNumber.SetType(BoFieldTypes.db_Alpha);
            supNumber.SetEditSize(36);
            fields.Add(supNumber);

            var lstInDate = new UDOTableField();
            lstInDate.SetName("LstInDate");
            lstInDate.SetDescription("Last Inspection Date");
            lstInDate.SetType(BoFieldTypes.db_Date);
            lstInDate.SetEditSize(10);
            fields.Add(lstInDate);

            var inDate = new UDOTableField();
            inDate.SetName("InDate");
            inDate.SetDescription("Inspection Date");
            inDate.SetType(BoFieldTypes.db_Date);
            inDate.SetEditSize(10);
            fields.Add(inDate);

            var nxtInDate = new UDOTableField();
            nxtInDate.SetName("NxtInDate");
            nxtInDate.SetDescription("Next Inspection Date");
            nxtInDate.SetType(BoFieldTypes.db_Date);
            nxtInDate.SetEditSize(10);
            fields.Add(nxtInDate);

            var wExDate = new UDOTableField();
            wExDate.SetName("WExDate");
            wExDate.SetDescription("Warning Date Prior Expiry");
            wExDate.SetType(BoFieldTypes.db_Date);
            wExDate.SetEditSize(10);
            fields.Add(wExDate);

            var wCoDate = new UDOTableField();
            wCoDate.SetName("WCoDate");
            wCoDate.SetDescription("Warning Date Prior Consume");
            wCoDate.SetType(BoFieldTypes.db_Date);
            wCoDate.SetEditSize(10);
            fields.Add(wCoDate);

            var baseEntry = new UDOTableField();
            baseEntry.SetName("BaseEntry");
            baseEntry.SetDescription("Base Entry");
            baseEntry.SetType(BoFieldTypes.db_Numeric);
            baseEntry.SetEditSize(10);
            fields.Add(baseEntry);

            var baseType = new UDOTableField();
            baseType.SetName("BaseType");
            baseType.SetDescription("Base Type");
            baseType.SetType(BoFieldTypes.db_Alpha);
            baseType.SetEditSize(10);
            fields.Add(baseType);

            // DistNumber allows up to 36 characters, the same width as SupNumber, LotNumber and
            // MnfSerial.
            var distNummer = new UDOTableField();
            distNummer.SetName("DistNumber");
            distNummer.SetDescription("Batch");
            distNummer.SetType(BoFieldTypes.db_Alpha);
            distNummer.SetEditSize(36);
            fields.Add(distNummer);

            // This column has an edit size of 11, while the other numeric columns use 10.
            var mnfDocEntry = new UDOTableField();
            mnfDocEntry.SetName("MnfDocEntry");
            mnfDocEntry.SetDescription("Manufacturing DocEntry");
            mnfDocEntry.SetType(BoFieldTypes.db_Numeric);
            mnfDocEntry.SetEditSize(11);
            fields.Add(mnfDocEntry);

            var revision = new UDOTableField();
            revision.SetName("Revision");
            revision.SetDescription("Revision Code");
            revision.SetType(BoFieldTypes.db_Alpha);
            revision.SetEditSize(20);
            fields.Add(revision);

            var revisionDesc = new UDOTableField();
            revisionDesc.SetName("RevisionDesc");
            revisionDesc.SetDescription("Revision Description");
            revisionDesc.SetType(BoFieldTypes.db_Alpha);
            revisionDesc.SetEditSize(100);
            fields.Add(revisionDesc);

            // This one-character status is filled with "R" when no value is given. It is the only
            // field in the table with a DefaultValue.
            var status = new UDOTableField();
            status.SetName("Status");
            status.SetDescription("Status");
            status.SetType(BoFieldTypes.db_Alpha);
            status.SetEditSize(1);
            status.DefaultValue = "R";
            fields.Add(status);

            var admData = new UDOTableField();
            admData.SetName("AdmDate");
            admData.SetDescription("Admission Date");
            admData.SetType(BoFieldTypes.db_Date);
            admData.SetEditSize(10);
            fields.Add(admData);

            var notes = new UDOTableField();
            notes.SetName("Notes");
            notes.SetDescription("Notes");
            notes.SetType(BoFieldTypes.db_Alpha);
            notes.SetEditSize(254);
            fields.Add(notes);

            var lotNumber = new UDOTableField();
            lotNumber.SetName("LotNumber");
            lotNumber.SetDescription("Lot Number");
            lotNumber.SetType(BoFieldTypes.db_Alpha);
            lotNumber.SetEditSize(36);
            fields.Add(lotNumber);

            var mnfSerial = new UDOTableField();
            mnfSerial.SetName("MnfSerial");
            mnfSerial.SetDescription("Manufacturing Serial");
            mnfSerial.SetType(BoFieldTypes.db_Alpha);
            mnfSerial.SetEditSize(36);
            fields.Add(mnfSerial);

            // QCStatus and QCAction are one-character codes with no default, and each has a date
            // column below: QCSDate for the status and QCADate for the action.
            var qcStatus = new UDOTableField();
            qcStatus.SetName("QCStatus");
            qcStatus.SetDescription("QC Status");
            qcStatus.SetType(BoFieldTypes.db_Alpha);
            qcStatus.SetEditSize(1);
            fields.Add(qcStatus);

            var qcAction = new UDOTableField();
            qcAction.SetName("QCAction");
            qcAction.SetDescription("QC Action");
            qcAction.SetType(BoFieldTypes.db_Alpha);
            qcAction.SetEditSize(1);
            fields.Add(qcAction);

            var qcaDate = new UDOTableField();
            qcaDate.SetName("QCADate");
            qcaDate.SetDescription("QC Action Date");
            qcaDate.SetType(BoFieldTypes.db_Date);
            qcaDate.SetEditSize(10);
            fields.Add(qcaDate);

            var qcsDate = new UDOTableField();
            qcsDate.SetName("QCSDate");
            qcsDate.SetDescription("QC Status Date");
            qcsDate.SetType(BoFieldTypes.db_Date);
            qcsDate.SetEditSize(10);
            fields.Add(qcsDate);

            // Memo type with no SetEditSize call, so no length is set here, unlike the alpha Notes
            // field, which is capped at 254.
            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(remarks);

            var bestBefDate = new UDOTableField();
            bestBefDate.SetName("BestBefDate");
            bestBefDate.SetDescription("Best Before Date");
            bestBefDate.SetType(BoFieldTypes.db_Date);
            bestBefDate.SetEditSize(10);
            fields.Add(bestBefDate);

            // Origin is text of up to 30 characters and is the last column added before the list
            // is returned.
            var origin = new UDOTableField();
            origin.SetName("Origin");
            origin.SetDescription("Country Code of Origin");
            origin.SetType(BoFieldTypes.db_Alpha);
            origin.SetEditSize(30);
            fields.Add(origin);

            return fields;
        }

        /// <summary>
        /// Names the child tables through nameof, so renaming either class also updates the string
        /// passed here. The properties table is listed before the attachments table.
        /// </summary>
        protected override void SetChildTables()
        {
            // AddRange appends to ChildTablesClasses, so any entries already in that list stay in
            // place.
            ChildTablesClasses.AddRange(new[]
            {
                nameof(AdditionalBatchDetailsPropertiesTable),
                nameof(AdditionalBatchDetailsAttachmentsTable)
            });
        }
    }
}
