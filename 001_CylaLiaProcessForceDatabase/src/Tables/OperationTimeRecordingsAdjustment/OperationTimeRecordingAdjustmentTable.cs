/*
 * Defines the header table of the operation time recording adjustment document and how the
 * document object is registered. CreateUDOTable combines the header fields, the find columns and
 * an empty key list into a bott_Document table. It then sets which built-in document actions are
 * allowed and attaches an authorization entry. SetChildTables names three line tables by class, so
 * the header and its lines are registered under one object. The header fields link back to a base
 * object and carry document and posting dates, a journal entry id and a receipted quantity.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Database;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OperationTimeRecordingsAdjustment
{
    [TableInstall()]
    public partial class OperationTimeRecordingAdjustmentTable: UDOManager
    {
        public OperationTimeRecordingAdjustmentTable(IUIDIConnection connection) : base(connection)
        {
            
        }

        /// <summary>
        /// The reasons table uses a shorter UDOTable constructor; this one also takes find columns
        /// and keys.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentLayoutInfo> documentLayoutInfoList = new List<DocumentLayoutInfo>();
            List<IUDOField> udoTableFieldsList = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> udoFindColumnsList = CreateFindColumnsList();
            List< DocumentAuthorizationInfo > authorizationInfoList = new List<DocumentAuthorizationInfo>();
            // Adds a permission entry for this document under the "DORBEFEN_TECHN" node, with full,
            // read-only or none as the choices. The 4 and the object code are passed through as
            // given.
            authorizationInfoList.Add(
                new DocumentAuthorizationInfo(
                    HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION,
                    "DORBEFEN_TECHN",
                    BoUPTOptions.bou_FullReadNone,
                    4, OBJECT_CODE));
            // bott_Document makes this the header table, the counterpart of the bott_DocumentLines
            // child tables, and SAP Business One adds the system document columns such as DocNum
            // itself.
            IUDOTable result = new UDOTable(udoTableFieldsList,
                                            udoFindColumnsList,
                                            HEADER_TABLE_NAME,
                                            HEADER_TABLE_DESCRIPTION,
                                            BoUTBTableType.bott_Document,
                                            CreateKeys()
                                            );
            // Unlike the line tables, the registered name comes from OBJECT_NAME rather than the
            // table name, and OBJECT_CODE is the same code passed to the authorization entry
            // above.
            result.RegisteredUDOName = OBJECT_NAME;
            result.RegisteredUDOCode = OBJECT_CODE;
            
            // Archive, cancel, close, delete, default form and year transfer are all off; the
            // header's own Closed user field is separate from the built-in close action.
            result.CanArchive = BoYesNoEnum.tNO;
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanClose = BoYesNoEnum.tNO;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tNO;
            // Find and logging stay on, and ManageSeries numbers documents through series, which
            // fills the DocNum used as the first find column.
            result.CanFind = BoYesNoEnum.tYES;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanYearTransfer = BoYesNoEnum.tNO;
            result.ManageSeries = BoYesNoEnum.tYES;
            result.ArchiveTableName = ARCHIVE_TABLE_NAME;
            // Places the entry built above under the "CT_ProcessForce" group, with the same full,
            // read-only or none choices.
            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfoList);
            return result;
        }
       

        /// <summary>
        /// Lists the columns offered when searching. DocNum is a system column and takes no prefix.
        /// The user fields are named with the U_ prefix: the field "DocDate" is searched as
        /// "U_DocDate". Renaming DocDate, Ref2 or PostingDate means changing the alias here too.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();
            IUDOFindColumn docNum = new UDOFindColumn();
            docNum.SetColumnAlias("DocNum");
            docNum.SetColumnDescription("Document Number");
            result.Add(docNum);

            IUDOFindColumn docDate = new UDOFindColumn();
            docDate.SetColumnAlias("U_DocDate");
            docDate.SetColumnDescription("Document Date");
            result.Add(docDate);

            IUDOFindColumn docRef2 = new UDOFindColumn();
            docRef2.SetColumnAlias("U_Ref2");
            docRef2.SetColumnDescription("Ref2");
            result.Add(docRef2);

            IUDOFindColumn docPostingDate = new UDOFindColumn();
            docPostingDate.SetColumnAlias("U_PostingDate");
            docPostingDate.SetColumnDescription("Posting Date");
            result.Add(docPostingDate);
            return result;
        }

        /// <summary>
        /// Returns an empty list, so the header gets no extra index, unlike the times table, which
        /// indexes BaseEntry, BaseLineNum and TimeType.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            return new List<IUDOTableKey>();
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> result = new List<IUDOField>();

            // BaseEntry and BaseType link to the base object as a number of up to 10 digits plus a
            // type of up to 20 characters; the lines live in the child tables.
            IUDOField baseEntryField = new UDOTableField();
            baseEntryField.SetName("BaseEntry");
            baseEntryField.SetDescription("BaseEntry");
            baseEntryField.SetType(BoFieldTypes.db_Numeric);
            baseEntryField.SetEditSize(10);
            result.Add(baseEntryField);
            
            IUDOField baseTypeField = new UDOTableField();
            baseTypeField.SetName("BaseType");
            baseTypeField.SetDescription("BaseType");
            baseTypeField.SetType(BoFieldTypes.db_Alpha);
            baseTypeField.SetEditSize(20);
            result.Add(baseTypeField);

            IUDOField docDateField = new UDOTableField();
            docDateField.SetName("DocDate");
            docDateField.SetDescription("Document Date");
            docDateField.SetType(BoFieldTypes.db_Date);
            docDateField.SetEditSize(10);
            result.Add(docDateField);

            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            remarksField.SetType(BoFieldTypes.db_Memo);
            result.Add(remarksField);


            // Closed and Backflushed are one-character flags that start as "N" on a new document.
            IUDOField closedField = new UDOTableField();
            closedField.SetName("Closed");
            closedField.SetDescription("Closed");
            closedField.SetType(BoFieldTypes.db_Alpha);
            closedField.SetEditSize(1);
            closedField.DefaultValue = "N";
            result.Add(closedField);
            
            IUDOField ref2Field = new UDOTableField();
            ref2Field.SetName("Ref2");
            ref2Field.SetDescription("Ref2");
            ref2Field.SetType(BoFieldTypes.db_Alpha);
            ref2Field.SetEditSize(11);
            result.Add(ref2Field);

            IUDOField backflushedField = new UDOTableField();
            backflushedField.SetName("Backflushed");
            backflushedField.SetDescription("From Backflush");
            backflushedField.SetType(BoFieldTypes.db_Alpha);
            backflushedField.SetEditSize(1);
            backflushedField.DefaultValue = "N";
            result.Add(backflushedField);

            // PostingDate is kept apart from DocDate, and both are offered as find columns.
            IUDOField postingDate = new UDOTableField();
            postingDate.SetName("PostingDate");
            postingDate.SetDescription("Posting Date");
            postingDate.SetType(BoFieldTypes.db_Date);
            postingDate.SetEditSize(10);
            result.Add(postingDate);
            
            // TransId holds a journal entry number of up to 11 digits, and JrnlRemark is its memo
            // text.
            IUDOField transIDField = new UDOTableField();
            transIDField.SetName("TransId");
            transIDField.SetDescription("Journal Entry TransID");
            transIDField.SetType(BoFieldTypes.db_Numeric);
            transIDField.SetEditSize(11);
            result.Add(transIDField);

            IUDOField jrnlRemark = new UDOTableField();
            jrnlRemark.SetName("JrnlRemark");
            jrnlRemark.SetDescription("Journal Remark");
            jrnlRemark.SetType(BoFieldTypes.db_Memo);
            result.Add(jrnlRemark);


            // ReceiptedQty uses the quantity subtype, like the field of the same name on the times
            // rows.
            IUDOField receiptedQty = new UDOTableField();
            receiptedQty.SetName("ReceiptedQty");
            receiptedQty.SetDescription("Receipted Quantity");
            receiptedQty.SetType(BoFieldTypes.db_Float);
            receiptedQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(receiptedQty);

            return result;
        }

        protected override void SetChildTables()
        {
            // Registers the three line tables by name. nameof yields the plain class name, for
            // example "OperationTimeRecordingAdjReasonsTable", so a rename made through the
            // compiler keeps this list in step. Nothing here stops a name from being added twice.
            ChildTablesClasses.AddRange(
                new List<string>()
                {
                    nameof(OperationTimeRecordingAdjustmentTimesTable),
                    nameof(OperationTimeRecordingsAdjustmentEmployeeTimeRecording),
                    nameof(OperationTimeRecordingAdjReasonsTable),
                });
        }
    }
}
