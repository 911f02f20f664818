/*
 * Declares the schema for a document-lines user table that records bin allocations. It has three
 * fields: a numeric bin entry, a quantity, and a serial-or-batch line number. It also has two find
 * columns and no indexes. CreateUDOTable gathers these through GetFields, GetFindColumns and
 * GetIndexes and returns one UDOTable descriptor. That descriptor carries the class's TableName,
 * TableDescription, ObjectCode and ArchiveTableName plus fixed capability flags. No child tables
 * are registered.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    [TableInstall]
    public partial class PickReceiptBinAllocationsTable : UDOManager
    {
        /// <summary>
        /// Passes the connection to the base class unchanged; the constructor keeps no state of its
        /// own.
        /// </summary>
        public PickReceiptBinAllocationsTable(IUIDIConnection connection)
            : base(connection)
        {
        }


        protected override IUDOTable CreateUDOTable()
        {
            // Uses the constructor overload that also takes find columns and indexes, so
            // GetFindColumns and GetIndexes are evaluated here, before any capability flag below
            // is set.
            UDOTable UDOTable = new UDOTable(GetFields(),
                                              GetFindColumns(),
                                              TableName,
                                              TableDescription,
                                              SAPbobsCOM.BoUTBTableType.bott_DocumentLines,
                                              GetIndexes());
            // The object code and the table name registered for the object come from the class's
            // ObjectCode and TableName members.
            UDOTable.RegisteredUDOCode = ObjectCode;
            UDOTable.RegisteredUDOName = TableName;
            UDOTable.ArchiveTableName = ArchiveTableName;
            // Archiving, cancelling, closing and year transfer are turned off and no default form
            // is generated, while deletion, find and change logging are turned on.
            UDOTable.CanArchive = BoYesNoEnum.tNO;
            UDOTable.CanCancel = BoYesNoEnum.tNO;
            UDOTable.CanClose = BoYesNoEnum.tNO;
            UDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UDOTable.CanDelete = BoYesNoEnum.tYES;
            UDOTable.CanFind = BoYesNoEnum.tYES;
            UDOTable.CanLog = BoYesNoEnum.tYES;
            UDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            return UDOTable;
        }

        private List<IUDOField> GetFields()
        {
            List<IUDOField> Fields = new List<IUDOField>();

            IUDOField BinAbsEntry = new UDOTableField();
            BinAbsEntry.SetName("BinAbsEntry");
            BinAbsEntry.SetDescription("Bin Abs Entry");
            // A numeric field with an edit size of 10 holds the bin's entry number.
            BinAbsEntry.SetType(BoFieldTypes.db_Numeric);
            BinAbsEntry.SetSubType(BoFldSubTypes.st_None);
            BinAbsEntry.SetEditSize(10);
            Fields.Add(BinAbsEntry);

            IUDOField Quantity = new UDOTableField();
            Quantity.SetName("Quantity");
            Quantity.SetDescription("Quantity");
            Quantity.SetType(BoFieldTypes.db_Float);
            // A float field with the quantity subtype, so it is handled with quantity precision
            // rather than as a plain number.
            Quantity.SetSubType(BoFldSubTypes.st_Quantity);
            Quantity.SetEditSize(10);
            Fields.Add(Quantity);

            IUDOField SnAndBnLine = new UDOTableField();
            SnAndBnLine.SetName("SnAndBnLine");
            SnAndBnLine.SetDescription("Serial or batch base line");
            SnAndBnLine.SetType(BoFieldTypes.db_Numeric);
            SnAndBnLine.SetSubType(BoFldSubTypes.st_None);
            SnAndBnLine.SetEditSize(10);
            Fields.Add(SnAndBnLine);

            return Fields;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> FindColumns = new List<IUDOFindColumn>();
            IUDOFindColumn UDOFindColumnBinAbsEntry = new UDOFindColumn();
            // Find column aliases use the U_ prefix that user fields receive in the database, so
            // this alias and the field named BinAbsEntry above must be renamed together.
            UDOFindColumnBinAbsEntry.SetColumnAlias("U_BinAbsEntry");
            UDOFindColumnBinAbsEntry.SetColumnDescription("Bin Abs entry");
            FindColumns.Add(UDOFindColumnBinAbsEntry);
            IUDOFindColumn UDOFindColumnItemCode = new UDOFindColumn();
            // The second find column is the Quantity field.
            UDOFindColumnItemCode.SetColumnAlias("U_Quantity");
            UDOFindColumnItemCode.SetColumnDescription("Quantity");
            FindColumns.Add(UDOFindColumnItemCode);

            return FindColumns;
        }
        private List<IUDOTableKey> GetIndexes()
        {
            // Returned empty, so the table is created with no extra indexes.
            List<IUDOTableKey> Indexes = new List<IUDOTableKey>();

            return Indexes;
        }
        /// <summary>
        /// Nothing is added here, so the object has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
