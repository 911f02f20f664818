/*
 * Defines the batch-number lines of the licence plate object as an SAP Business One master-data
 * lines table. CreateUDOTable overrides UDOManager and builds the table from the five fields of
 * CreateFieldsForTable and the single unique key of CreateKeysCollection. It then registers the
 * table under the inherited TableName and ObjectCode. Each row records one batch (BnDistNumber)
 * and its quantity against a plate code and item line.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Resource;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.LicencePlate
{
    public class LicencePlateBatchNumbersTable : UDOManager
    {
        public LicencePlateBatchNumbersTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is off, and no find columns are passed to UDOTable; among these tables only the
            // header is built with find columns.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows of this table go to DORBEFEN_ALPL2.
            table.ArchiveTableName = "DORBEFEN_ALPL2";

            return table;
        }
        /// <summary>
        /// Each field is a fresh UDOTableField, so no setting carries over from the field before
        /// it.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();

            udoField.SetName("LplCode");
            udoField.SetDescription("License Plate Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            // Edit size 30 here, matching the header and item tables, so full plate codes
            // fit this column.
            udoField.SetEditSize(30);
            fields.Add(udoField);

            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("LplItmsCode");
            udoField2.SetDescription("License Plate Items Code");
            // db_Numeric with edit size 10 holds whole numbers of up to ten digits.
            udoField2.SetType(BoFieldTypes.db_Numeric);
            udoField2.SetEditSize(10);
            fields.Add(udoField2);

            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("LplBatchNumCode");
            udoField3.SetDescription("LicPlate Batch Nums Code");
            udoField3.SetType(BoFieldTypes.db_Numeric);
            udoField3.SetEditSize(10);
            fields.Add(udoField3);


            IUDOField udoField4 = new UDOTableField();
            udoField4.SetName("BnDistNumber");
            udoField4.SetDescription("BatchNumber");
            udoField4.SetType(BoFieldTypes.db_Alpha);
            // Edit size 36 caps a stored batch number at 36 characters.
            udoField4.SetEditSize(36);
            fields.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("Qty");
            udoField5.SetDescription("Quantity");
            udoField5.SetType(BoFieldTypes.db_Float);
            // Float with the quantity subtype, so the value is stored with decimals rather than as
            // a whole number.
            udoField5.SetSubType(BoFldSubTypes.st_Quantity);
            udoField5.SetEditSize(10);
            fields.Add(udoField5);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Three-column unique key: one plate and item line can hold many batch rows if
            // LplBatchNumCode differs. LP1/1/1 and LP1/1/2 are both accepted, while a second
            // LP1/1/1 is refused. The first two columns are the same pair the items table keys on.
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new string[] { "LplCode", "LplItmsCode", "LplBatchNumCode" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            keys.Add(udoTableKey);
            return keys;
        }

        /// <summary>
        /// A lines table registers no children of its own; the header lists this class by name as
        /// one of its children.
        /// </summary>
        protected override void SetChildTables()
        {
            return; //No child tables to setup.
        }
    }
}
