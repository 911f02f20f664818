/*
 * Defines the item-phrases line table and its columns, and the class is marked with TableInstall.
 * CreateUDOTable gets the column list from CreateFields and wraps it in a master-data-lines
 * UDOTable named after ROW_TABLE_NAME, with archiving turned on. SetChildTables adds nothing, so
 * this table has no children of its own.
 */
namespace CylaLia.ProcessForce.Database.Tables.ItemDetails
{
    using System.Collections.Generic;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;

    [TableInstall]
    public partial class ItemDetailsPhrasesTable : UDOManager
    {
        public ItemDetailsPhrasesTable(Core.Connection.IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Builds the fields first because the UDOTable constructor takes them. ROW_TABLE_NAME
        /// serves as both the table name and the registered UDO name, ROW_TABLE_DEFAULT_CODE
        /// becomes the UDO code, and archived rows go to ARCHIVE_TABLE_NAME.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFields();
            IUDOTable table = new UDOTable(fields, ROW_TABLE_NAME, ROW_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterDataLines)
            {
                RegisteredUDOName = ROW_TABLE_NAME,
                RegisteredUDOCode = ROW_TABLE_DEFAULT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                ArchiveTableName = ARCHIVE_TABLE_NAME,
            };
            return table;
        }

        /// <summary>
        /// Builds the columns in a fixed order. Each one is created, named, described, typed and
        /// sized before it is added, so the returned list matches the sequence written here.
        /// </summary>
        private List<IUDOField> CreateFields()
        {
            var fields = new List<IUDOField>();

            // The phrase code is an alphanumeric column of up to 20 characters.
            IUDOField PhCode = new UDOTableField();
            PhCode.SetName("PhCode");
            PhCode.SetDescription("ClassificationCode");
            PhCode.SetType(BoFieldTypes.db_Alpha);
            PhCode.SetEditSize(20);
            fields.Add(PhCode);

            // FromDate, ToDate, AddDate and UpdateDate are all db_Date columns with an edit size
            // of 10.
            IUDOField FromDate = new UDOTableField();
            FromDate.SetName("FromDate");
            FromDate.SetDescription("From Date");
            FromDate.SetType(BoFieldTypes.db_Date);
            FromDate.SetEditSize(10);
            fields.Add(FromDate);

            IUDOField ToDate = new UDOTableField();
            ToDate.SetName("ToDate");
            ToDate.SetDescription("To Date");
            ToDate.SetType(BoFieldTypes.db_Date);
            ToDate.SetEditSize(10);
            fields.Add(ToDate);

            IUDOField AddDate = new UDOTableField();
            AddDate.SetName("AddDate");
            AddDate.SetDescription("Add Date");
            AddDate.SetType(BoFieldTypes.db_Date);
            AddDate.SetEditSize(10);
            fields.Add(AddDate);

            IUDOField UpdateDate = new UDOTableField();
            UpdateDate.SetName("UpdateDate");
            UpdateDate.SetDescription("Update Date");
            UpdateDate.SetType(BoFieldTypes.db_Date);
            UpdateDate.SetEditSize(10);
            fields.Add(UpdateDate);

            // This column and the next six (ShipDoc, PickLists, MSDS, PurOrders, Returns and
            // Other) are alphanumeric with an edit size of 1, so each holds at most one character
            // per row.
            IUDOField ProdOrders = new UDOTableField();
            ProdOrders.SetName("ProdOrders");
            ProdOrders.SetDescription("Production Orders");
            ProdOrders.SetType(BoFieldTypes.db_Alpha);
            ProdOrders.SetEditSize(1);
            fields.Add(ProdOrders);

            IUDOField ShipDoc = new UDOTableField();
            ShipDoc.SetName("ShipDoc");
            ShipDoc.SetDescription("Shipment Documentation");
            ShipDoc.SetType(BoFieldTypes.db_Alpha);
            ShipDoc.SetEditSize(1);
            fields.Add(ShipDoc);

            IUDOField PickLists = new UDOTableField();
            PickLists.SetName("PickLists");
            PickLists.SetDescription("Pick Lists");
            PickLists.SetType(BoFieldTypes.db_Alpha);
            PickLists.SetEditSize(1);
            fields.Add(PickLists);

            IUDOField MDSD = new UDOTableField();
            // The column is stored under the name given to SetName, MSDS, whatever the local
            // variable is called.
            MDSD.SetName("MSDS");
            MDSD.SetDescription("MSDS");
            MDSD.SetType(BoFieldTypes.db_Alpha);
            MDSD.SetEditSize(1);
            fields.Add(MDSD);

            IUDOField PurOrders = new UDOTableField();
            PurOrders.SetName("PurOrders");
            PurOrders.SetDescription("Pichase Orders");
            PurOrders.SetType(BoFieldTypes.db_Alpha);
            PurOrders.SetEditSize(1);
            fields.Add(PurOrders);

            IUDOField Returns = new UDOTableField();
            Returns.SetName("Returns");
            Returns.SetDescription("Returns");
            Returns.SetType(BoFieldTypes.db_Alpha);
            Returns.SetEditSize(1);
            fields.Add(Returns);

            IUDOField Other = new UDOTableField();
            Other.SetName("Other");
            Other.SetDescription("Other");
            Other.SetType(BoFieldTypes.db_Alpha);
            Other.SetEditSize(1);
            fields.Add(Other);

            return fields;
        }

        /// <summary>
        /// The override is empty, so no child tables are attached beneath these rows.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
