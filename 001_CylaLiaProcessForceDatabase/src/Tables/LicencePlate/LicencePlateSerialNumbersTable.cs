/*
 * Defines the license plate serial numbers lines table. CreateUDOTable pairs seven fields with a
 * three-part unique key and passes them to UDOTable with the master-data-lines type, then sets the
 * object flags and archive table. Unlike the header tables shown beside it, this definition passes
 * no find columns and sets no authorization. SetChildTables adds nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.LicencePlate
{
    /// <summary>
    /// Each row records one serial or lot entry (SnSysNumber, SnDistNumber, SnMnfSerial,
    /// SnLotNumber), located by plate code, item line and serial line.
    /// </summary>
    public class LicencePlateSerialNumbersTable : UDOManager
    {
        public LicencePlateSerialNumbersTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            List<IUDOTableKey> keys = CreateKeysCollection();

            // This constructor overload takes no find-column list, which matches CanFind being
            // turned off below.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines,
                                        keys);

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO; ;
            // Archive, log, delete and close stay on even though search is off.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ALPL3";
            return udoTable;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField LplCode = new UDOTableField();
            LplCode.SetName("LplCode");
            LplCode.SetDescription("License Plate Code");
            LplCode.SetType(BoFieldTypes.db_Alpha);
            LplCode.SetEditSize(30);
            fields.Add(LplCode);

            IUDOField LplItmsCode = new UDOTableField();
            LplItmsCode.SetName("LplItmsCode");
            LplItmsCode.SetDescription("License Plate Items Code");
            // Numeric with edit size 10. Together with LplCode and LplSerialNumCode it forms the
            // unique key below.
            LplItmsCode.SetType(BoFieldTypes.db_Numeric);
            LplItmsCode.SetEditSize(10);
            fields.Add(LplItmsCode);

            IUDOField LplSerialNumCode = new UDOTableField();
            LplSerialNumCode.SetName("LplSerialNumCode");
            LplSerialNumCode.SetDescription("LicPlate Serial Nums Code");
            LplSerialNumCode.SetType(BoFieldTypes.db_Numeric);
            LplSerialNumCode.SetEditSize(10);
            fields.Add(LplSerialNumCode);

            IUDOField SnSysNumber = new UDOTableField();
            SnSysNumber.SetName("SnSysNumber");
            SnSysNumber.SetDescription("SysSerialNumber");
            SnSysNumber.SetType(BoFieldTypes.db_Numeric);
            SnSysNumber.SetEditSize(11);
            fields.Add(SnSysNumber);

            IUDOField SnDistNumber = new UDOTableField();
            SnDistNumber.SetName("SnDistNumber");
            SnDistNumber.SetDescription("DistNumber");
            SnDistNumber.SetType(BoFieldTypes.db_Alpha);
            // SnDistNumber, SnMnfSerial and SnLotNumber are text fields of at most 32 characters
            // each.
            SnDistNumber.SetEditSize(32);
            fields.Add(SnDistNumber);

            IUDOField SnMnfSerial = new UDOTableField();
            SnMnfSerial.SetName("SnMnfSerial");
            SnMnfSerial.SetDescription("Manufacturer Serial Number");
            SnMnfSerial.SetType(BoFieldTypes.db_Alpha);
            SnMnfSerial.SetEditSize(32);
            fields.Add(SnMnfSerial);

            IUDOField SnLotNumber = new UDOTableField();
            SnLotNumber.SetName("SnLotNumber");
            SnLotNumber.SetDescription("LotNumber");
            SnLotNumber.SetType(BoFieldTypes.db_Alpha);
            SnLotNumber.SetEditSize(32);
            fields.Add(SnLotNumber);
            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();
            UDOTableKey key1 = new UDOTableKey("Index", TableName, new[] { "LplCode" ,"LplItmsCode" , "LplSerialNumCode"});
            key1.Unique = BoYesNoEnum.tYES;

            keys.Add(key1);

            return keys;
        }
        /// <summary>
        /// Empty, so this lines table registers no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
