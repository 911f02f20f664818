/*
 * Describes a master-data lines table of property conditions for one resource within a routing
 * operation. It carries the same condition columns as the operation-level properties table, plus a
 * numeric resource line, RtgOprRscCode, which also joins the unique key. CreateUDOTable collects
 * the ten fields and the key, then applies the same UDO options as that table. Logging, archiving,
 * deleting and closing are on, and find, cancel, default form and year transfer are off.
 * SetChildTables adds nothing.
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
    /// Installs resource property conditions, which works like the operation-level table but adds
    /// the resource line, and is archived to DORBEFEN_ARTG4.
    /// </summary>
    [TableInstall]
    public partial class RoutingOperationsResourcesPropertiesTable : UDOManager
    {
        public RoutingOperationsResourcesPropertiesTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The four-column unique key from CreateKeysCollection is attached when the table is
            // created, before any option is set.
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
            table.ArchiveTableName = "DORBEFEN_ARTG4";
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
            Field.SetType(BoFieldTypes.db_Numeric);
            Field.SetEditSize(10);
            fields.Add(Field);

            Field = new UDOTableField();
            // The resource line sits between the operation and the property, so one property can
            // carry separate conditions for each resource of an operation. For example, routing
            // R1, operation 10, resources 1 and 2, and property P each get their own row.
            Field.SetName("RtgOprRscCode");
            Field.SetDescription("Routing-Operation-Res. Code");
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
            // Shares ConditionTypes.ValidValues() with the operation-level table, so a change
            // there alters the allowed values in both tables.
            Field.ValidValuesMD = ConditionTypes.ValidValues();
            fields.Add(Field);

            Field = new UDOTableField();
            Field.SetName("PrpConValue");
            // The value and value-to columns are quantity floats; nothing here links them to the
            // chosen condition type.
            Field.SetDescription("Condition Value");
            Field.SetType(BoFieldTypes.db_Float);
            Field.SetSubType(BoFldSubTypes.st_Quantity);
            Field.SetEditSize(20);
            fields.Add(Field);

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
            Field.SetType(BoFieldTypes.db_Memo);
            fields.Add(Field);

            return fields;
        }



        private List<IUDOTableKey> CreateKeysCollection()
        {
            var tableKeys = new List<IUDOTableKey>();
            // Key columns run routing, operation, resource, property, and all four together must
            // be unique. In the example above, the row for resource 1 cannot be inserted twice.
            var key = new UDOTableKey("Index", TableName, new[] { "RtgCode", "RtgOprCode", "RtgOprRscCode", "PrpCode" });
            key.Unique = BoYesNoEnum.tYES;
            tableKeys.Add(key);
            return tableKeys;
        }
    }
}
