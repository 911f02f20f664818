/*
 * Defines the user table that records properties attached to operations, as a master-data-lines
 * table with one row per operation and property pair. CreateUDOTable builds the table from the
 * field list of CreateFieldsForTable and the single unique key of CreateKeysCollection, then sets
 * the registration name, code, option flags and archive table. Both the field list and the key are
 * created fresh on each call. The key names two of those fields by string, so renaming OprCode or
 * PrpCode in one method means changing it in the other.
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
    public partial class OperationPropertiesTable : UDOManager
    {
        /// <summary>
        /// Only hands the connection to UDOManager; the table definition is built later, when
        /// CreateUDOTable is called.
        /// </summary>
        public OperationPropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // bott_MasterDataLines makes this a lines table, and the key list is passed in here so
            // the unique index is declared together with the fields.
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines
                , CreateKeysCollection());
            // The registered UDO name is TableName and the code is ObjectCode; the resource and
            // resource property tables use the same pairing.
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            // Find, cancel, default form and year transfer are off, while log, archive, delete and
            // close are on.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archive table DORBEFEN_AOPR1; the resource link and resource property tables use AOPR2
            // and AOPR3.
            table.ArchiveTableName = "DORBEFEN_AOPR1";
            return table;
        }

        /// <summary>
        /// Registers no child tables.
        /// </summary>
        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("OprCode");
            field.SetDescription("Operation Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("PrpCode");
            field2.SetDescription("Property Code");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(20);
            fields.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("PrpConType");
            field3.SetDescription("Condition Type");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(2);
            // Values are limited to the list that ConditionTypes.ValidValues returns, and with an
            // edit size of 2 each code in that list must be at most two characters long.
            field3.ValidValuesMD = ConditionTypes.ValidValues();
            fields.Add(field3);

            IUDOField field4 = new UDOTableField();
            field4.SetName("PrpConValue");
            field4.SetDescription("Condition Value");
            field4.SetType(BoFieldTypes.db_Float);
            field4.SetSubType(BoFldSubTypes.st_Quantity);
            field4.SetEditSize(20);
            fields.Add(field4);

            IUDOField field5 = new UDOTableField();
            // Float with the quantity subtype, like PrpConValue, so both condition values follow
            // the company's quantity precision.
            field5.SetName("PrpConValueTo");
            field5.SetDescription("Condition Value To");
            field5.SetType(BoFieldTypes.db_Float);
            field5.SetSubType(BoFldSubTypes.st_Quantity);
            field5.SetEditSize(20);
            fields.Add(field5);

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

            // Unique over OprCode plus PrpCode: once the index exists, a second row giving
            // property P to operation O is refused, while P can still appear on other operations.
            var key = new UDOTableKey("Index", TableName, new string[] { "OprCode", "PrpCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }
    }
}
