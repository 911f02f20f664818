/*
 * Creates DORBEFEN_SCE1, a master-data lines UDO table archived to DORBEFEN_ASCE1, whose rows pair
 * a warehouse code with planning switches. CreateUDOTable asks CreateFieldsForTable for ten
 * columns: the warehouse code, seven one-character flags and a batch expiry date range. It passes
 * no key list, and SetChildTables adds nothing.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    /// <summary>
    /// Installs DORBEFEN_SCE1 as a master-data lines table, one row per warehouse with flags that
    /// control what that warehouse contributes to planning.
    /// </summary>
    [TableInstall]
    public class MRPWhsConf : UDOManager
    {
        public MRPWhsConf(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            // The field list is built before the table because the constructor takes it. No key
            // list is passed, so nothing here makes WhsCode unique.
            var fields = CreateFieldsForTable();
            // The table name, UDO name and UDO code are all the literal "DORBEFEN_SCE1" rather than
            // the inherited TableName and ObjectCode, so renaming the class does not move the
            // table.
            IUDOTable table = new UDOTable(fields, "DORBEFEN_SCE1", TableDescription, BoUTBTableType.bott_MasterDataLines);
            table.RegisteredUDOName = "DORBEFEN_SCE1";
            table.RegisteredUDOCode = "DORBEFEN_SCE1";
            // Archiving is turned on with a fixed archive table name. No other UDO option is set
            // here, unlike the routing property tables.
            table.CanArchive = BoYesNoEnum.tYES;
            table.ArchiveTableName = "DORBEFEN_ASCE1";
            return table;

        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField Field = new UDOTableField();
            Field.SetName("WhsCode");
            Field.SetDescription("Warehouse");
            Field.SetType(BoFieldTypes.db_Alpha);
            // The warehouse code is limited to eight characters.
            Field.SetEditSize(8);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("Demand");
            Field.SetDescription("Demand");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            // Demand and Supply start as Y on a new row, while the four batch flags and
            // InclInventory start as N. Only these two flags are on unless changed.
            Field.DefaultValue = "Y";
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("Supply");
            Field.SetDescription("Supply");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            Field.DefaultValue = "Y";
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BatchReleased");
            Field.SetDescription("BatchReleased");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            Field.DefaultValue = "N";
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BatchNotAcc");
            Field.SetDescription("Batch Not Accessible");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            Field.DefaultValue = "N";
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BatchLocked");
            Field.SetDescription("Batch Locked");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            Field.DefaultValue = "N";
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BatchExpDate");
            Field.SetDescription("Batch by Exp Date");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            Field.DefaultValue = "N";
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BatchExpFrom");
            Field.SetDescription("Batch Exp From");
            // BatchExpFrom and BatchExpTo are dates with no default. Nothing here requires them to
            // be set when BatchExpDate is Y, or requires From to come before To.
            Field.SetType(BoFieldTypes.db_Date);
            Field.SetEditSize(10);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("BatchExpTo");
            Field.SetDescription("Batch Exp To");
            Field.SetType(BoFieldTypes.db_Date);
            Field.SetEditSize(10);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("InclInventory");
            Field.SetDescription("Include Inventory");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(1);
            Field.DefaultValue = "N";
            fields.Add(Field);

            // Returns the ten fields in declaration order, which sets their order in the table.
            return fields;
        }
    }

}
