/*
 * Sets up the batch-number lines of the virtual licence plate object as a master-data lines table.
 * It follows the same pattern as the licence plate batch table. CreateUDOTable combines the five
 * fields of CreateFieldsForTable with one unique three-column key and registers the table under
 * the inherited TableName and ObjectCode.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Resource;
using SAPbobsCOM;
using System.Collections.Generic;
namespace CylaLia.ProcessForce.Database.Tables.VirtualLicencePlate
{
    [TableInstall]
    public partial class VirtualLicencePlateBatchNumbersTable : UDOManager
    {
        public VirtualLicencePlateBatchNumbersTable(IUIDIConnection connection) : base(connection) { }

        /// <summary>
        /// Empty: a lines table with no child tables of its own.
        /// </summary>
        protected override void SetChildTables() { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            var table = new UDOTable(fields, TableName, TableDescription, 
                BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is off, and this table is created without find columns.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows of this table go to DORBEFEN_AVLPL2.
            table.ArchiveTableName = "DORBEFEN_AVLPL2";

            return table;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Unique over plate code, item line and batch line. LP1/1/1 and LP1/1/2 can coexist,
            // but a second LP1/1/1 is refused.
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, 
                new string[] { "LplCode", "LplItmsCode", "LplBatchNumCode" });
            udoTableKey.Unique = BoYesNoEnum.tYES;
            keys.Add(udoTableKey);
            return keys;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();
            IUDOField udoField = new UDOTableField();

            udoField.SetName("LplCode");
            udoField.SetDescription("License Plate Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            // Plate codes in this table are limited to 8 characters.
            udoField.SetEditSize(8);
            fields.Add(udoField);

            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("LplItmsCode");
            udoField2.SetDescription("License Plate Items Code");
            udoField2.SetType(BoFieldTypes.db_Numeric);
            udoField2.SetEditSize(10);
            fields.Add(udoField2);

            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("LplBatchNumCode");
            udoField3.SetDescription("LicPlate Batch Nums Code");
            // Numeric with edit size 10, a whole number of up to ten digits that tells batch rows
            // of one item line apart.
            udoField3.SetType(BoFieldTypes.db_Numeric);
            udoField3.SetEditSize(10);
            fields.Add(udoField3);


            IUDOField udoField4 = new UDOTableField();
            udoField4.SetName("BnDistNumber");
            udoField4.SetDescription("BatchNumber");
            udoField4.SetType(BoFieldTypes.db_Alpha);
            // Batch numbers of up to 36 characters fit this column.
            udoField4.SetEditSize(36);
            fields.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("Qty");
            udoField5.SetDescription("Quantity");
            udoField5.SetType(BoFieldTypes.db_Float);
            // Float with the quantity subtype, so partial quantities per batch are kept.
            udoField5.SetSubType(BoFldSubTypes.st_Quantity);
            udoField5.SetEditSize(10);
            fields.Add(udoField5);

            return fields;
        }
    }
}
