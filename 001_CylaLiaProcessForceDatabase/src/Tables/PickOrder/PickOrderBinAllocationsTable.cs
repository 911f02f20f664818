/*
 * Defines the bin-allocation line table of a pick order as a document-lines user-defined object.
 * CreateUDOTable builds the table definition from three private builders: GetFields supplies the
 * columns, GetFindColumns supplies what the Find dialog searches, and GetIndexes supplies keys,
 * which stay empty here. Name, description and object code come from the UDOManager base. The
 * table has no child tables of its own.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    [TableInstall]
    public partial class PickOrderBinAllocationsTable : UDOManager
    {
        /// <summary>
        /// The connection is only handed to the UDOManager base; this class keeps no state of its
        /// own.
        /// </summary>
        public PickOrderBinAllocationsTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            // This overload also takes find columns and an index list. Rows can be deleted, found
            // and logged, but archiving, cancelling, closing, year transfer and a default form are
            // all switched off.
            UDOTable table = new UDOTable(GetFields(), GetFindColumns(), TableName, this.TableDescription, BoUTBTableType.bott_DocumentLines, GetIndexes())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
            };

            return table;
        }

        private List<IUDOField> GetFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            // A numeric field with edit size 10 holds the bin's absolute entry as an integer of up
            // to ten digits.
            var binAbsEntry = new UDOTableField();
            binAbsEntry.SetName("BinAbsEntry");
            binAbsEntry.SetDescription("Bin Abs Entry");
            binAbsEntry.SetType(BoFieldTypes.db_Numeric);
            binAbsEntry.SetSubType(BoFldSubTypes.st_None);
            binAbsEntry.SetEditSize(10);
            result.Add(binAbsEntry);

            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            // The st_Quantity subtype gives this float the quantity precision of the company
            // settings.
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            quantity.SetEditSize(10);
            result.Add(quantity);

            // SnAndBnLine is another ten-digit integer; it is stored but not offered as a find
            // column.
            var snbLine = new UDOTableField();
            snbLine.SetName("SnAndBnLine");
            snbLine.SetDescription("Serial or batch base line");
            snbLine.SetType(BoFieldTypes.db_Numeric);
            snbLine.SetSubType(BoFldSubTypes.st_None);
            snbLine.SetEditSize(10);
            result.Add(snbLine);

            return result;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            // Aliases carry the U_ prefix that user fields get in the database, so the field named
            // BinAbsEntry in GetFields is searched as U_BinAbsEntry.
            var binAbsEntry = new UDOFindColumn();
            binAbsEntry.SetColumnAlias("U_BinAbsEntry");
            binAbsEntry.SetColumnDescription("Bin Abs entry");
            result.Add(binAbsEntry);

            var quantity = new UDOFindColumn();
            quantity.SetColumnAlias("U_Quantity");
            quantity.SetColumnDescription("Quantity");
            result.Add(quantity);

            return result;
        }

        /// <summary>
        /// Returns an empty list, so no user keys are created for this table.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var result = new List<IUDOTableKey>();

            return result;
        }

        /// <summary>
        /// Left empty because this lines table has no child tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
