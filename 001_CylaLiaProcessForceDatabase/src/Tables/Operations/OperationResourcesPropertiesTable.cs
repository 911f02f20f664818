/*
 * Defines the user table that holds property conditions for a resource line of an operation. It is
 * built like the operation property table, with one extra leading column, OprRscCode, and that
 * column also joins the unique key. CreateUDOTable combines the field list and the three-column
 * unique key, then sets the registration and option flags. OprRscCode has the same name, numeric
 * type and size as the key column of OperationResourcesTable. This lets a property row be matched
 * to a resource row through OprRscCode together with OprCode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Operations
{
    [TableInstall]
    public partial class OperationResourcesPropertiesTable : UDOManager
    {
        /// <summary>
        /// Hands the connection to UDOManager; nothing is built until CreateUDOTable runs.
        /// </summary>
        public OperationResourcesPropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // Same flags as the other operation tables; only the archive name DORBEFEN_AOPR3 and the
            // key differ.
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines
                , CreateKeysCollection());
            // Registered under TableName with ObjectCode as its code, the same pairing the other
            // operation tables use.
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
            table.ArchiveTableName = "DORBEFEN_AOPR3";
            return table;
        }

        /// <summary>
        /// Registers no child tables, so this UDO consists of this table alone.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("OprRscCode");
            field.SetDescription("Resource-Operation Code");
            // Numeric with edit size 10, matching OprRscCode in OperationResourcesTable; the two
            // definitions need to stay in step for rows to line up.
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(10);
            fields.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("OprCode");
            field2.SetDescription("Operation Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("PrpCode");
            field3.SetDescription("Property Code");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(20);
            fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("PrpConType");
            field4.SetDescription("Condition Type");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(2);
            // Restricted to ConditionTypes.ValidValues, the same list the operation property table
            // uses, and held to a size of two characters.
            field4.ValidValuesMD = ConditionTypes.ValidValues();
            fields.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("PrpConValue");
            field5.SetDescription("Condition Value");
            field5.SetType(BoFieldTypes.db_Float);
            field5.SetSubType(BoFldSubTypes.st_Quantity);
            field5.SetEditSize(20);
            fields.Add(field5);

            IUDOField field6 = new UDOTableField();
            // Float with the quantity subtype like PrpConValue; its description marks it as the
            // upper value of the pair.
            field6.SetName("PrpConValueTo");
            field6.SetDescription("Condition Value To");
            field6.SetType(BoFieldTypes.db_Float);
            field6.SetSubType(BoFldSubTypes.st_Quantity);
            field6.SetEditSize(20);
            fields.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("UnitOfMeasure");
            field7.SetDescription("Unit of Measure");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(20);
            fields.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("WordCode");
            field8.SetDescription("Word Code");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetEditSize(100);
            fields.Add(field8);

            IUDOField field9 = new UDOTableField();
            field9.SetName("Remarks");
            field9.SetDescription("Remarks");
            field9.SetType(BoFieldTypes.db_Memo);
            fields.Add(field9);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            // Unique over OprRscCode, PrpCode and OprCode. The same property may repeat for
            // different resource rows of one operation, but not twice for one row. For example,
            // (5, "P", "O") and (6, "P", "O") can coexist, while a second (5, "P", "O") is
            // refused.
            var key = new UDOTableKey("Index", TableName, new string[] { "OprRscCode", "PrpCode", "OprCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }
    }
}
