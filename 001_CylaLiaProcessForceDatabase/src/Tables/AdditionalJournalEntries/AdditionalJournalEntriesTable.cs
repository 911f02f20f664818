/*
 * Defines a standalone master-data user object. Each row records a journal entry reference (type,
 * transaction id and line number), the base document it came from, the document line's item,
 * quantity, price, warehouse and total, and a balancing journal entry line with its account, debit
 * and credit. The mapping comment below pairs each field with the journal entry property it is
 * meant to hold. CreateUDOTable combines the fields from CreateFieldsForHeaderTable with the empty
 * list from CreateFindColumnsList to build a bott_MasterData table, registered under a single
 * literal name and code, with logging and archiving enabled. SetChildTables adds no lines table,
 * so every value is kept in the header row itself.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.AdditionalJournalEntries
{
    //JournalEntries info
//JEType - JournalEntries.Type
//JETransId - JournalEntries.TransId
//JELineNum - JournalEntries.LineNum
//BaseDocEntry - JournalEntries.BaseRef => ObjectCode
//BaseDocType - JournalEntries.TransType => ObjectCode
//BaseTransId - JournalEntries.TransType
//DocLineNum - JournalEntry_Lines.LineNum
//DLItemCode - JournalEntry_Lines.U_DORBEFEN_ITMCD
//DLQty - JournalEntry_Lines.U_DORBEFEN_QTY
//DLPrice - JournalEntry_Lines.U_DORBEFEN_PRICE
//DLWhsCode - JournalEntry_Lines.U_DORBEFEN_WHSCD
//DLTotal - JournalEntry_Lines.U_DORBEFEN_TOTAL
//BJELineNum - Balanced JournalEntries.LineNum
//BJEAcctCode - JournalEntries.ShortName
//BJEDebit - JournalEntries.Debit
//BJECredit - JournalEntries.Credit

    [TableInstall]
    public class AdditionalJournalEntriesTable : UDOManager
    {
        /// <summary>
        /// UDOManager receives the connection unchanged.
        /// </summary>
        public AdditionalJournalEntriesTable(IUIDIConnection connection) : base(connection)
        {
        }

      

        /// <summary>
        /// "DORBEFEN_OAJE" appears three times, as the table name, the registered name and the
        /// registered code, so changing one occurrence means changing all three. HEADER_TABLE_NAME
        /// fills the argument that the other tables use for their description.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> childFields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsList();


            // With CanDelete, CanCancel and CanFind set to tNO, users can neither remove nor
            // search records through the object. CanClose allows records to be closed.
            // ManageSeries set to tNO means no numbering series is attached, and
            // CanCreateDefaultForm set to tNO means no generated form.
            IUDOTable table = new UDOTable(childFields, findColumns, "DORBEFEN_OAJE", HEADER_TABLE_NAME,
                BoUTBTableType.bott_MasterData)
            {
                RegisteredUDOName = "DORBEFEN_OAJE",
                RegisteredUDOCode = "DORBEFEN_OAJE",
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tNO,
                CanFind = BoYesNoEnum.tNO,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                ManageSeries = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AAJE"
            };

            return table;
        }

        /// <summary>
        /// Returns an empty list, so no find columns are registered. This matches CanFind being set
        /// to tNO.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            return findColumns;
        }

        /// <summary>
        /// Fields are added in the order of the mapping comment. For db_Numeric fields, EditSize 11
        /// limits the value to 11 digits; every id and line-number field here uses that size.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> childFieldsList = new List<IUDOField>();
            //JEType - JournalEntries.Type
            IUDOField JournalEntryTypeField = new UDOTableField
            {
                Name = "JEType",
                Description = "Journal Entry Type",
                EditSize = 1,
                Type = BoFieldTypes.db_Alpha,
            };
            childFieldsList.Add(JournalEntryTypeField);
            //JETransId - JournalEntries.TransId
            IUDOField JournalEntryTransIdField = new UDOTableField
            {
                Name = "JETransId",
                Description = "Journal Entry TransId",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(JournalEntryTransIdField);
            //JELineNum - JournalEntries.LineNum
            IUDOField JournalEntryLineNumField = new UDOTableField()
            {
                Name = "JELineNum",
                Description = "Journal Entry LineNum",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(JournalEntryLineNumField);
            //BaseDocEntry - JournalEntries.BaseRef => ObjectCode


            IUDOField BaseDocEntryField = new UDOTableField
            {
                Name = "BaseDocEntry",
                Description = "Base DocEntry",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(BaseDocEntryField);
            IUDOField BaseDocNumField = new UDOTableField
            {
                Name = "BaseDocNum",
                Description = "Base DocNum",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(BaseDocNumField);
            //BaseDocType - JournalEntries.TransType => ObjectCode
            IUDOField BaseDocTypeField = new UDOTableField
            {
                Name = "BaseDocType",
                Description = "Base DocType",
                EditSize = 20,
                Type = BoFieldTypes.db_Alpha,
            };
            childFieldsList.Add(BaseDocTypeField);
            //BaseTransId - JournalEntries.TransType
            IUDOField BaseTransIdField = new UDOTableField
            {
                Name = "BaseTransId",
                Description = "Base TransId",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(BaseTransIdField);
            //DocLineNum - JournalEntry_Lines.LineNum

            IUDOField DocLineNumField = new UDOTableField
            {
                Name = "DocLineNum",
                Description = "Document LineNum",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(DocLineNumField);
            //DLItemCode - JournalEntry_Lines.U_DORBEFEN_ITMCD

            IUDOField DLItemCodeField = new UDOTableField
            {
                Name = "DLItemCode",
                Description = "ItemCode",
                EditSize = 50,
                Type = BoFieldTypes.db_Alpha
            };
            childFieldsList.Add(DLItemCodeField);

            //DLQty - JournalEntry_Lines.U_DORBEFEN_QTY 

            IUDOField DLQtyField = new UDOTableField
            {
                Name = "DLQty",
                Description = "Quantity",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Quantity,
            };
            childFieldsList.Add(DLQtyField);

            //DLPrice - JournalEntry_Lines.U_DORBEFEN_PRICE
            IUDOField DLPriceField = new UDOTableField
            {
                Name = "DLPrice",
                Description = "Price",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price,
            };
            childFieldsList.Add(DLPriceField);
            //DLWhsCode - JournalEntry_Lines.U_DORBEFEN_WHSCD

            IUDOField DLWhsCodeField = new UDOTableField
            {
                Name = "DLWhsCode",
                Description = "Warehouse",
                EditSize = 8,
                Type = BoFieldTypes.db_Alpha
            };
            childFieldsList.Add(DLWhsCodeField);
            //DLTotal - JournalEntry_Lines.U_DORBEFEN_TOTAL

            IUDOField DLTotalField = new UDOTableField
            {
                Name = "DLTotal",
                Description = "Line Total",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price,
            };
            childFieldsList.Add(DLTotalField);
            //BJELineNum - Balanced JournalEntries.LineNum

            IUDOField BJELineNumField = new UDOTableField
            {
                Name = "BJELineNum",
                Description = "BJE LineNum",
                EditSize = 11,
                Type = BoFieldTypes.db_Numeric,
            };
            childFieldsList.Add(BJELineNumField);
            //BJEAcctCode - JournalEntries.ShortName

            IUDOField BJEAcctCodeField = new UDOTableField
            {
                Name = "BJEAcctCode",
                Description = "Account",
                EditSize = 15,
                Type = BoFieldTypes.db_Alpha
            };
            childFieldsList.Add(BJEAcctCodeField);
            //BJEDebit - JournalEntries.Debit
            IUDOField BJEDebitField = new UDOTableField
            {
                Name = "BJEDebit",
                Description = "BJE Debit",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price,
            };
            childFieldsList.Add(BJEDebitField);
            //BJECredit - JournalEntries.Credit
            IUDOField BJECreditField = new UDOTableField
            {
                Name = "BJECredit",
                Description = "BJE Credit",
                Type = BoFieldTypes.db_Float,
                SubType = BoFldSubTypes.st_Price,
            };
            childFieldsList.Add(BJECreditField);

            return childFieldsList;
        }

        /// <summary>
        /// No lines table is attached, so every value shown above lives in the header row.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
