/*
 * Describes a master-data lines table of property conditions attached to a routing operation. Each
 * row names a routing, an operation number and a property, and holds a condition type, a value and
 * a second value, a unit, a word code and remarks. CreateUDOTable gathers the nine fields and one
 * unique key, creates the table, then sets its UDO options. Logging, archiving, deleting and
 * closing are turned on, while find, cancel, default form and year transfer are turned off. No
 * child tables are added.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.Routings
{
    /// <summary>
    /// Installs routing operation property conditions, one row per routing, operation and property,
    /// archived to DORBEFEN_ARTG2.
    /// </summary>
    [TableInstall]
    public partial class RoutingOperationsPropertiesTable : UDOManager
    {
        public RoutingOperationsPropertiesTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Passing the key list here makes RtgCode, RtgOprCode and PrpCode unique together, so
            // a property can appear only once per routing operation.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            table.ArchiveTableName = "DORBEFEN_ARTG2";
            return table;

        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField Field = new UDOTableField();
            Field.SetName("RtgCode");
            Field.SetDescription("Routing Code");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(20);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("RtgOprCode");
            Field.SetDescription("Routing-Operation Code");
            // The operation is held as a 10-digit number, while the routing and property codes are
            // text of up to 20 characters.
            Field.SetType(BoFieldTypes.db_Numeric);
            Field.SetEditSize(10);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("PrpCode");
            Field.SetDescription("Property Code");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(20);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("PrpConType");
            Field.SetDescription("Condition Type");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(2);
            // The two-character condition type is limited to the values returned by
            // ConditionTypes.ValidValues(). The resources table uses the same call, so both tables
            // accept the same set.
            Field.ValidValuesMD = ConditionTypes.ValidValues();
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("PrpConValue");
            Field.SetDescription("Condition Value");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            Field.SetEditSize(20);
            fields.Add(Field);

            // A second quantity beside PrpConValue. Nothing in this class requires it to be set or
            // to be at least PrpConValue.
            Field = new UDOTableField();
            Field.SetName("PrpConValueTo");
            Field.SetDescription("Condition Value To");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            Field.SetEditSize(20);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("UnitOfMeasure");
            Field.SetDescription("Unit of Measure");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(20);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("WordCode");
            Field.SetDescription("Word Code");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(100);
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("Remarks");
            Field.SetDescription("Remarks");
            // A memo field, so no edit size is set.
            Field.SetType(BoFieldTypes.db_Memo);
            fields.Add(Field);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            var tableKeys = new List<IUDOTableKey>();
            // The key is named Index and built over the inherited TableName. With Unique set to
            // yes, a second row with the same routing, operation and property is rejected.
            var key = new UDOTableKey("Index", TableName, new[] { "RtgCode", "RtgOprCode", "PrpCode" });
            key.Unique = BoYesNoEnum.tYES;
            tableKeys.Add(key);
            return tableKeys;
        }
    }
}
