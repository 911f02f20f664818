/*
 * Describes the item-details text lines table. CreateUDOTable wraps the twelve fields from
 * CreateFields in a bott_MasterDataLines UDOTable and registers it with archiving on, and
 * SetChildTables adds nothing. Each line holds a text code, a validity window from FromDate to
 * ToDate, add and update dates, and the same seven one-character document-kind flags as the
 * classification table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    [TableInstall]
    public partial class ItemDetailsTextTable : UDOManager
    {
        public ItemDetailsTextTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fieldList = CreateFields();

            // This constructor overload takes no find columns or keys, so the object gets no Find
            // list and no unique index. Names and codes come from ROW_TABLE_NAME,
            // ROW_TABLE_DESCRIPTION and ROW_TABLE_DEFAULT_CODE, not from TableName and ObjectCode.
            var headerTable = new UDOTable(fieldList, this.ROW_TABLE_NAME, this.ROW_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterDataLines);
            headerTable.RegisteredUDOName = this.ROW_TABLE_NAME;
            headerTable.RegisteredUDOCode = this.ROW_TABLE_DEFAULT_CODE;
            // Archiving is enabled, and ARCHIVE_TABLE_NAME names the table that archived lines go
            // to. Logging and the other flags keep whatever values UDOTable gives them by default.
            headerTable.CanArchive = BoYesNoEnum.tYES;
            headerTable.ArchiveTableName = this.ARCHIVE_TABLE_NAME;

            return headerTable;
        }

        /// <summary>
        /// Returns the twelve line columns in order. Each of the four date fields gets edit size 10
        /// alongside db_Date, and names omit the U_ prefix that the platform adds.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("TxtCode");
            field1.SetDescription("Text Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(20);
            fields.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("FromDate");
            field2.SetDescription("From Date");
            field2.SetType(BoFieldTypes.db_Date);
            field2.SetEditSize(10);
            fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("ToDate");
            field3.SetDescription("To Date");
            field3.SetType(BoFieldTypes.db_Date);
            field3.SetEditSize(10);
            fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("AddDate");
            field4.SetDescription("Add Date");
            field4.SetType(BoFieldTypes.db_Date);
            field4.SetEditSize(10);
            fields.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("UpdateDate");
            field5.SetDescription("Update Date");
            field5.SetType(BoFieldTypes.db_Date);
            field5.SetEditSize(10);
            fields.Add(field5);

            // From here, the seven one-character alpha flags follow with the same names and in the
            // same order as in ItemClassificationTable, one per document kind.
            IUDOField field6 = new UDOTableField();
            field6.SetName("ProdOrders");
            field6.SetDescription("Production Orders");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(1);
            fields.Add(field6);
            
            IUDOField field7 = new UDOTableField();
            field7.SetName("ShipDoc");
            field7.SetDescription("Shipment Documentation");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(1);
            fields.Add(field7);
            
            IUDOField field8 = new UDOTableField();
            field8.SetName("PickLists");
            field8.SetDescription("Pick Lists");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetEditSize(1);
            fields.Add(field8);
            
            IUDOField field9 = new UDOTableField();
            field9.SetName("MSDS");
            field9.SetDescription("MSDS");
            field9.SetType(BoFieldTypes.db_Alpha);
            field9.SetEditSize(1);
            fields.Add(field9);
            
            IUDOField field10 = new UDOTableField();
            field10.SetName("PurOrders");
            field10.SetDescription("Pichase Orders");
            field10.SetType(BoFieldTypes.db_Alpha);
            field10.SetEditSize(1);
            fields.Add(field10);
            
            IUDOField field11 = new UDOTableField();
            field11.SetName("Returns");
            field11.SetDescription("Returns");
            field11.SetType(BoFieldTypes.db_Alpha);
            field11.SetEditSize(1);
            fields.Add(field11);
            
            IUDOField field12 = new UDOTableField();
            field12.SetName("Other");
            field12.SetDescription("Other");
            field12.SetType(BoFieldTypes.db_Alpha);
            field12.SetEditSize(1);
            fields.Add(field12);

            return fields;
        }

        protected override void SetChildTables()
        {
        }
    }
}
