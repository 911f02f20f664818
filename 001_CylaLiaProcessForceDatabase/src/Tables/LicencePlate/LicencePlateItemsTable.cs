/*
 * Describes the item lines of a licence plate, also a master-data lines table. CreateUDOTable
 * builds it from the eight fields of CreateFieldsForTable and a unique key over LplCode and
 * LplItmsCode. It uses the same permission flags as the batch lines table, with its own archive
 * table. Each row holds an item code with its quantities and a management type, tied to a plate by
 * LplCode and numbered within it by LplItmsCode. The batch lines table keys on these same two
 * columns plus its own line code.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Resource;
using SAPbobsCOM;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.Database.Tables.LicencePlate
{
    public class LicencePlateItemsTable : UDOManager
    {
        public LicencePlateItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            var table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is off and no find columns are passed, so this table is not searched on its
            // own.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows of this table go to DORBEFEN_ALPL1, alongside DORBEFEN_ALPL for the header.
            table.ArchiveTableName = "DORBEFEN_ALPL1";
            return table;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();

            udoField.SetName("ItemCode");
            udoField.SetDescription("ItemCode");
            udoField.SetType(BoFieldTypes.db_Alpha);
            // Item codes of up to 50 characters fit this column.
            udoField.SetEditSize(50);
            fields.Add(udoField);

            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("Qty");
            udoField2.SetDescription("Quantity");
            udoField2.SetType(BoFieldTypes.db_Float);
            // Quantity subtype on a float column, so fractional quantities are kept.
            udoField2.SetSubType(BoFldSubTypes.st_Quantity);
            udoField2.SetEditSize(10);
            fields.Add(udoField2);


            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("LplComp");
            udoField3.SetDescription("License Plate Component");
            udoField3.SetType(BoFieldTypes.db_Numeric);
            // Numeric with edit size 1 allows a single digit, 0 to 9.
            udoField3.SetEditSize(1);
            fields.Add(udoField3);

            IUDOField udoField4 = new UDOTableField();
            udoField4.SetName("LplCode");
            udoField4.SetDescription("License Plate Code");
            udoField4.SetType(BoFieldTypes.db_Alpha);
            // Width 30 matches the header's LplCode, so any plate code accepted there fits here as
            // well.
            udoField4.SetEditSize(30);
            fields.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("LplItmsCode");
            udoField5.SetDescription("License Plate Items Code");
            udoField5.SetType(BoFieldTypes.db_Numeric);
            udoField5.SetEditSize(10);
            fields.Add(udoField5);

            IUDOField udoField6 = new UDOTableField();
            udoField6.SetName("MngType");
            udoField6.SetDescription("Manage Type");
            udoField6.SetType(BoFieldTypes.db_Alpha);
            // No valid values are defined for this field, so it takes any text of up to 15
            // characters.
            udoField6.SetEditSize(15);
            fields.Add(udoField6);

            IUDOField udoField7 = new UDOTableField();
            // QtySel and QtyLeft are separate stored columns; nothing in this table computes them
            // from Qty, so whatever writes a row sets each one.
            udoField7.SetName("QtySel");
            udoField7.SetDescription("Quantity Selected");
            udoField7.SetType(BoFieldTypes.db_Float);
            udoField7.SetSubType(BoFldSubTypes.st_Quantity);
            udoField7.SetEditSize(10);
            fields.Add(udoField7);

            IUDOField udoField8 = new UDOTableField();
            udoField8.SetName("QtyLeft");
            udoField8.SetDescription("Quantity Left");
            udoField8.SetType(BoFieldTypes.db_Float);
            udoField8.SetSubType(BoFldSubTypes.st_Quantity);
            udoField8.SetEditSize(10);
            fields.Add(udoField8);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {

            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // ItemCode is not part of the key, so the same item may appear on two lines of one
            // plate as long as LplItmsCode differs, e.g. LP1/1 and LP1/2.
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, new string[] { "LplCode", "LplItmsCode" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            keys.Add(udoTableKey);
            return keys;
        }

        /// <summary>
        /// Left empty: the item lines register no child tables.
        /// </summary>
        protected override void SetChildTables()
        {

        }
    }
}
