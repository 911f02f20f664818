/*
 * Defines the header user table for virtual licence plates and ties it to its three line tables.
 * SetChildTables names the child manager classes. CreateUDOTable assembles the header fields, find
 * columns and a unique key on LplCode into a bott_MasterData table. It registers that table with
 * series numbering, find, logging, archiving, deleting and closing enabled. The find columns
 * expose Code and most header fields for searching, while the key allows only one header row per
 * plate code.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Tables;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.VirtualLicencePlate
{
    [TableInstall]
    public partial class VirtualLicencePlateTable : UDOManager
    {
        public VirtualLicencePlateTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override void SetChildTables()
        {
            // nameof turns the class names into strings at compile time, so renaming one of these
            // classes updates this list instead of leaving a stale name behind.
            ChildTablesClasses.AddRange(new[]
            {
                nameof(VirtualLicencePlateItemsTable),
                nameof(VirtualLicencePlateBatchNumbersTable),
                nameof(VirtualLicensePlateSerialNumbersTable)
            });
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForHeaderTable();
            var findFields = CreateFindColumns();
            // Unlike the items line table, this header sets ManageSeries to tYES, so numbering
            // series apply to header records.
            var tools = new UDOTable(fields, findFields, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                ManageSeries = BoYesNoEnum.tYES,
                ArchiveTableName = "DORBEFEN_AVLPL"
            };
            return tools;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();
            // A unique key on LplCode alone allows one header row per plate code, and the unique
            // index rejects a second row with the same code.
            IUDOTableKey key = new UDOTableKey("Index", TableName, new[] { "LplCode" })
            {
                Unique = BoYesNoEnum.tYES
            };
            keys.Add(key);

            return keys;
        }

        private List<IUDOFindColumn> CreateFindColumns()
        {
            var columns = new List<IUDOFindColumn>();
            IUDOFindColumn column = new UDOFindColumn();
            // Code is the object's own key column and has no U_ prefix, while the other aliases
            // point at user fields, which SAP Business One stores with a U_ prefix.
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            columns.Add(column);
            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_LplCode");
            column2.SetColumnDescription("License Plate Code");
            columns.Add(column2);
            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_Name");
            column3.SetColumnDescription("License Plate Name");
            columns.Add(column3);
            IUDOFindColumn column4 = new UDOFindColumn();
            column4.SetColumnAlias("U_Status");
            column4.SetColumnDescription("Status");
            columns.Add(column4);
            IUDOFindColumn column5 = new UDOFindColumn();
            column5.SetColumnAlias("U_WhsCode");
            column5.SetColumnDescription("Warehouse Code");
            columns.Add(column5);
            IUDOFindColumn column6 = new UDOFindColumn();
            column6.SetColumnAlias("U_Remarks");
            column6.SetColumnDescription("Remarks");
            // LplGrpCode is the only header field that is not offered as a find column.
            columns.Add(column6);
            return columns;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            var lplCode = new UDOTableField();
            lplCode.SetName("LplCode");
            lplCode.SetDescription("License Plate Code");
            lplCode.SetType(BoFieldTypes.db_Alpha);
            lplCode.SetEditSize(8);
            fields.Add(lplCode);

            var name = new UDOTableField();
            name.SetName("Name");
            name.SetDescription("Name");
            name.SetEditSize(20);
            name.SetType(BoFieldTypes.db_Alpha);
            fields.Add(name);

            var status = new UDOTableField();
            status.SetName("Status");
            status.SetDescription("Status");
            status.SetEditSize(10);
            status.SetType(BoFieldTypes.db_Alpha);
            fields.Add(status);

            var lplGrpCode = new UDOTableField();
            lplGrpCode.SetName("LplGrpCode");
            lplGrpCode.SetDescription("License Plate Group Code");
            lplGrpCode.SetType(BoFieldTypes.db_Alpha);
            lplGrpCode.SetEditSize(20);
            fields.Add(lplGrpCode);

            var warehouse = new UDOTableField();
            warehouse.SetName("WhsCode");
            warehouse.SetDescription("Warehouse");
            warehouse.SetType(BoFieldTypes.db_Alpha);
            warehouse.SetEditSize(8);
            fields.Add(warehouse);

            var notes = new UDOTableField();
            notes.SetName("Remarks");
            notes.SetDescription("Remarks");
            // Remarks is a memo field and is the only header field with no edit size set.
            notes.SetType(BoFieldTypes.db_Memo);
            fields.Add(notes);

            return fields;
        }
    }
}
