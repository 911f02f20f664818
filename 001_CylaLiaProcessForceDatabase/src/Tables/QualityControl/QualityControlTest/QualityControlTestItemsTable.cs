/*
 * Declares the document-lines table that lists the items on a QC test. Each row has an item code,
 * a warehouse code, planned and actual quantities, and remarks. CreateUDOTable builds the UDOTable
 * from DefineChildFields with no index, then sets the registration name and code, the archive
 * table, logging and archiving. There are no child tables.
 */
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;
    using System.Collections.Generic;

    [TableInstall]
    public partial class QualityControlTestItemsTable : UDOManager
    {
        public QualityControlTestItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Without an index list, the same item and warehouse pair can appear on more than one
            // row.
            var result = new UDOTable(DefineChildFields(), TableName, TableDescription, BoUTBTableType.bott_DocumentLines);
            result.RegisteredUDOName = TableName;
            result.RegisteredUDOCode = ObjectCode;
            result.ArchiveTableName = ArchiveTableName;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tYES;
            return result;
        }

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineChildFields()
        {
            var result = new List<IUDOField>();
            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("Item Code");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            // Item codes can be up to 50 characters. Longer values will not fit.
            itemCode.SetEditSize(50);
            result.Add(itemCode);

            IUDOField warehouse = new UDOTableField();
            warehouse.SetName("WhsCode");
            warehouse.SetDescription("Warehouse Code");
            warehouse.SetType(BoFieldTypes.db_Alpha);
            // Warehouse codes are limited to 8 characters.
            warehouse.SetEditSize(8);
            result.Add(warehouse);

            IUDOField plannedQty = new UDOTableField();
            plannedQty.SetName("PlannedQty");
            plannedQty.SetDescription("Planned Quantity");
            plannedQty.SetType(BoFieldTypes.db_Float);
            // Planned and actual quantities are both quantity-subtyped floats. Nothing here
            // derives one from the other or compares them.
            plannedQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(plannedQty);

            IUDOField actualQty = new UDOTableField();
            actualQty.SetName("ActualQty");
            actualQty.SetDescription("Actual Qty");
            actualQty.SetType(BoFieldTypes.db_Float);
            actualQty.SetSubType(BoFldSubTypes.st_Quantity);
            result.Add(actualQty);

            IUDOField remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            remarks.SetType(BoFieldTypes.db_Memo);
            // Remarks is a memo column with no edit size.
            result.Add(remarks);

            return result;
        }
    }
}
