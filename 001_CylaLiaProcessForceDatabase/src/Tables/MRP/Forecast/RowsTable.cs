/*
 * Declares the lines table for forecasts. Each row holds an item, revision, branch, warehouse and
 * date with a quantity. It is registered as master-data lines and appears in
 * ForecastTable.SetChildTables. It declares no find columns, keys or authorization of its own.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.MRP.Forecast
{
    [TableInstall(2)]
    public partial class RowsTable : UDOManager
    {
        public RowsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Uses the UDOTable constructor without find columns, which matches CanFind being set to
        /// no below. Logging and delete stay enabled, as on the header.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var rowTableColumns = CreateFieldsForTable();
            IUDOTable udoTable = new UDOTable(rowTableColumns, TableName, TableDescription,
                                              BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;

            return udoTable;
        }

        /// <summary>
        /// Adds nothing to ChildTablesClasses, so this lines table declares no children of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var columns = new List<IUDOField>();

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            columns.Add(itemCode);

            var revCode = new UDOTableField();
            revCode.SetName("RevCode");
            revCode.SetDescription("Revision Code");
            revCode.SetType(BoFieldTypes.db_Alpha);
            revCode.SetEditSize(20);
            columns.Add(revCode);

            var branchCode = new UDOTableField();
            branchCode.SetName("BranchCode");
            branchCode.SetDescription("Branch Code");
            branchCode.SetType(BoFieldTypes.db_Alpha);
            branchCode.SetEditSize(20);
            columns.Add(branchCode);

            // WhsCode holds at most 8 characters, narrower than the 20 allowed for the revision
            // and branch codes.
            var whsCode = new UDOTableField();
            whsCode.SetName("WhsCode");
            whsCode.SetDescription("Warehouse Code");
            whsCode.SetType(BoFieldTypes.db_Alpha);
            whsCode.SetEditSize(8);
            columns.Add(whsCode);

            // Date has no edit size, like the header's StartDate and EndDate.
            var date = new UDOTableField();
            date.SetName("Date");
            date.SetDescription("Date");
            date.SetType(BoFieldTypes.db_Date);
            columns.Add(date);

            // Quantity is a float with the quantity subtype and no edit size, unlike the alpha
            // fields above it.
            var quantity = new UDOTableField();
            quantity.SetName("Quantity");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            columns.Add(quantity);

            return columns;
        }

        /// <summary>
        /// Returns an empty list, so this table declares no index or uniqueness over item,
        /// warehouse or date.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
