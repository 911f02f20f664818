/*
 * Describes the serial-number lines of the virtual licence plate object, a master-data lines
 * table. CreateUDOTable builds it from seven fields and one unique key. Each row links a plate
 * code and item line (LplCode, LplItmsCode) to one serial, recorded by system number, distribution
 * number, manufacturer serial and lot number. Unlike the batch lines, this table has no quantity
 * column.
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
    public partial class VirtualLicensePlateSerialNumbersTable : UDOManager
    {
        public VirtualLicensePlateSerialNumbersTable(IUIDIConnection connection)
        : base(connection) { }

        /// <summary>
        /// Empty: no child tables hang off the serial lines.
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
            // Find is off, and no find columns are given to UDOTable.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archived rows of this table go to DORBEFEN_AVLPL3.
            table.ArchiveTableName = "DORBEFEN_AVLPL3";
            return table;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {

            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            // Unique over plate code, item line and serial line code, e.g. LP1/1/3. SnSysNumber is
            // not in the key, so the key does not stop one serial being stored under two line
            // codes.
            UDOTableKey udoTableKey = new UDOTableKey("Index", TableName, 
                new string[] { "LplCode", "LplItmsCode", "LplSerialNumCode" });
            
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
            // Plate codes here are limited to 8 characters.
            udoField.SetEditSize(8);
            fields.Add(udoField);

            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("LplItmsCode");
            udoField2.SetDescription("License Plate Items Code");
            udoField2.SetType(BoFieldTypes.db_Numeric);
            udoField2.SetEditSize(10);
            fields.Add(udoField2);

            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("LplSerialNumCode");
            udoField3.SetDescription("LicPlate Serial Nums Code");
            udoField3.SetType(BoFieldTypes.db_Numeric);
            // Whole number of up to ten digits that tells serial rows of one item line apart.
            udoField3.SetEditSize(10);
            fields.Add(udoField3);

            IUDOField udoField4 = new UDOTableField();
            udoField4.SetName("SnSysNumber");
            udoField4.SetDescription("SysSerialNumber");
            udoField4.SetType(BoFieldTypes.db_Numeric);
            // Edit size 11 lets the serial system number hold up to eleven digits.
            udoField4.SetEditSize(11);
            fields.Add(udoField4);

            IUDOField udoField5 = new UDOTableField();
            udoField5.SetName("SnDistNumber");
            udoField5.SetDescription("DistNumber");
            udoField5.SetType(BoFieldTypes.db_Alpha);
            // 32 characters, the same width used for the manufacturer serial and the lot number
            // below.
            udoField5.SetEditSize(32);
            fields.Add(udoField5);

            IUDOField udoField6 = new UDOTableField();
            udoField6.SetName("SnMnfSerial");
            udoField6.SetDescription("Manufacturer Serial Number");
            udoField6.SetType(BoFieldTypes.db_Alpha);
            udoField6.SetEditSize(32);
            fields.Add(udoField6);

            IUDOField udoField7 = new UDOTableField();
            udoField7.SetName("SnLotNumber");
            udoField7.SetDescription("LotNumber");
            udoField7.SetType(BoFieldTypes.db_Alpha);
            udoField7.SetEditSize(32);
            fields.Add(udoField7);

            return fields;
        }
    }
}
