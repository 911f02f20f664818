/*
 * Defines the header document of an operation time recording and registers it as a user-defined
 * object with three child line tables. CreateUDOTable gathers the header fields, an empty key
 * list, four find columns and one permission entry, then builds a bott_Document table. On that
 * object, find, logging and series numbering are on. Archive, cancel, close, delete, year transfer
 * and the default form are off. SetChildTables appends the class names of the times, employee time
 * and reason line tables to ChildTablesClasses.
 */
using System.Collections.Generic;

using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordings
{
    [TableInstall]
    public partial class OperationTimeRecordingTable : UDOManager
    {
        public OperationTimeRecordingTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentLayoutInfo> documentLayouts = new List<DocumentLayoutInfo>();

            List<DocumentAuthorizationInfo> documentAuthorizationInfoList = new List<DocumentAuthorizationInfo>();

            // Registers a document-level permission under the "DORBEFEN_TECHN" parent with full,
            // read-only and none options, restricted to this object code. The value 4 is passed
            // through without change.
            documentAuthorizationInfoList.Add(new DocumentAuthorizationInfo(HEADER_TABLE_NAME,
                                                                            HEADER_TABLE_DESCRIPTION,
                                                                            "DORBEFEN_TECHN",
                                                                            SAPbobsCOM.BoUPTOptions.bou_FullReadNone,
                                                                            4,
                                                                            new string[] { OBJECT_CODE }));

            // The fields, keys and find columns are built first because the UDOTable constructor
            // takes them as arguments.
            var fieldsForHeaderTIme = this.CreateFieldsForHeaderTable();

            var findColumnsList = this.CreateFindColumnsList();

            // Unlike the child tables, the header uses the bott_Document type and the
            // HEADER_TABLE_NAME, OBJECT_CODE and OBJECT_NAME constants, and attaches the
            // permission list through AuthorizationUDO under the CT_ProcessForce parent.
            var headerTable = new UDOTable(
                fields: fieldsForHeaderTIme,
                keys: CreateKeys(),
                findColumnsList: findColumnsList,
                name: HEADER_TABLE_NAME,
                description: HEADER_TABLE_DESCRIPTION,
                tableType: SAPbobsCOM.BoUTBTableType.bott_Document)
            {
                RegisteredUDOName = OBJECT_NAME,
                RegisteredUDOCode = OBJECT_CODE,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanClose = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tNO,
                CanFind = SAPbobsCOM.BoYesNoEnum.tYES,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,
                ManageSeries = SAPbobsCOM.BoYesNoEnum.tYES,
                ArchiveTableName = ARCHIVE_TABLE_NAME,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, documentAuthorizationInfoList)
            };
            return headerTable;
        }

        /// <summary>
        /// Builds the columns offered when finding records of this object. DocNum has no U_ prefix
        /// because it is a standard column of document tables. U_DocDate, U_Ref2 and U_PostingDate
        /// point at user fields from CreateFieldsForHeaderTable, so those field names must stay in
        /// step with these aliases.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> list = new List<IUDOFindColumn>();

            var dNoFindColumn = new UDOFindColumn();
            dNoFindColumn.SetColumnAlias("DocNum");
            dNoFindColumn.SetColumnDescription("Document Number");
            list.Add(dNoFindColumn);

            var operationNoFindColumn = new UDOFindColumn();
            operationNoFindColumn.SetColumnAlias("U_DocDate");
            operationNoFindColumn.SetColumnDescription("Document Date");
            list.Add(operationNoFindColumn);

            var machineCodeFindColumn = new UDOFindColumn();
            // The alias, not the variable name, decides which column is searched; this entry
            // searches Ref2.
            machineCodeFindColumn.SetColumnAlias("U_Ref2");
            machineCodeFindColumn.SetColumnDescription("Ref2");
            list.Add(machineCodeFindColumn);

            var machineCostCodeFindColumn = new UDOFindColumn();
            machineCostCodeFindColumn.SetColumnAlias("U_PostingDate");
            machineCostCodeFindColumn.SetColumnDescription("Posting Date");
            list.Add(machineCostCodeFindColumn);

            return list;
        }

        /// <summary>
        /// Returns an empty list, so no extra keys are defined on the header table.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var primaryKeys = new List<IUDOTableKey>();

            return primaryKeys;
        }

        /// <summary>
        /// Header user fields are listed in declaration order, and both date fields use edit size
        /// 10. The two one-character flag fields, Closed and Backflushed, default to N, so a new
        /// record starts as not closed and not from a backflush.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            var DocDate = new UDOTableField();
            DocDate.SetName("DocDate");
            DocDate.SetDescription("Document Date");
            DocDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            DocDate.SetEditSize(10);
            fields.Add(DocDate);

            var Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            Remarks.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(Remarks);

            var Closed = new UDOTableField();
            Closed.SetName("Closed");
            Closed.SetDescription("Closed");
            Closed.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            Closed.SetEditSize(1);
            Closed.DefaultValue = "N";
            fields.Add(Closed);

            var ref2Field = new UDOTableField();
            ref2Field.SetName("Ref2");
            ref2Field.SetDescription("Ref2");
            ref2Field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Ref2 allows 11 characters, the same edit size given to TransId below.
            ref2Field.SetEditSize(11);
            fields.Add(ref2Field);

            var BackFlushed = new UDOTableField();
            BackFlushed.SetName("Backflushed");
            BackFlushed.SetDescription("From Backflush");
            BackFlushed.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            BackFlushed.SetEditSize(1);
            BackFlushed.DefaultValue = "N";
            fields.Add(BackFlushed);

            var PostingDate = new UDOTableField();
            PostingDate.SetName("PostingDate");
            PostingDate.SetDescription("Posting Date");
            PostingDate.SetType(SAPbobsCOM.BoFieldTypes.db_Date);
            PostingDate.SetEditSize(10);
            fields.Add(PostingDate);

            var TransId = new UDOTableField();
            TransId.SetName("TransId");
            TransId.SetDescription("Journal Entry TransID");
            // TransId stores a journal entry number as a numeric field with edit size 11.
            TransId.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            TransId.SetEditSize(11);
            fields.Add(TransId);

            var JrnlRemark = new UDOTableField();
            JrnlRemark.SetName("JrnlRemark");
            JrnlRemark.SetDescription("Journal Remark");
            JrnlRemark.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            fields.Add(JrnlRemark);

            var basecode = new UDOTableField();
            basecode.SetName("BaseCode");
            basecode.SetDescription("PDC Reference");
            basecode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // BaseCode is text of up to 50 characters.
            basecode.SetEditSize(50);
            fields.Add(basecode);

            return fields;
        }

        /// <summary>
        /// The child classes are named by plain strings, so the compiler won't flag a mismatch.
        /// Renaming any of the three child classes needs the matching entry here changed to the
        /// same name.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[] { "OperationTimeRecordingTimesTable",
                                                "OperationTimeRecordingEmplyeeTimeRecords",
                                                "OperationTimeRecordingReasonsTable" });
        }
    }
}
