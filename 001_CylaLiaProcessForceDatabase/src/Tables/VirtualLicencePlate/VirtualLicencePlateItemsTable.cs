/*
 * Defines the lines-type user table of items held on a virtual licence plate and builds its
 * registration description. CreateUDOTable combines the eight fields from CreateFieldsForTable
 * with the unique key from CreateKeysCollection in a bott_MasterDataLines table. It registers the
 * table under the object code and enables logging, archiving, deleting and closing, while find,
 * cancel, default form and year transfer stay off. Rows link back to a plate through LplCode.
 * SetChildTables is empty, so this table has no children.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.API.Tables;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.VirtualLicencePlate
{
    [TableInstall]
    public partial class VirtualLicencePlateItemsTable : UDOManager
    {
        public VirtualLicencePlateItemsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override void SetChildTables()
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();
            // The archive table name here is a fixed literal, not the ArchiveTableName value the
            // time-entry tables pass on.
            IUDOTable tools = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AVLPL1"
            };
            return tools;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();
            // A composite key over LplCode and LplItmsCode lets a line code repeat across plates
            // but not within one plate. For example, plate "A1" may have LplItmsCode 1 only once,
            // while plate "B2" may also use 1. Both key columns must exist in the field list, and
            // CreateFieldsForTable adds them.
            IUDOTableKey key = new UDOTableKey(
                "Index",
                TableName,
                new string[] { "LplCode", "LplItmsCode" }
            );
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);
            return keys;
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            var itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("ItemCode");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            var qty = new UDOTableField();
            qty.SetName("Qty");
            qty.SetDescription("Quantity");
            qty.SetType(BoFieldTypes.db_Float);
            // Quantities use db_Float with st_Quantity, so they carry decimals, and Qty, QtySel
            // and QtyLeft all share this setup.
            qty.SetSubType(BoFldSubTypes.st_Quantity);
            qty.SetEditSize(10);
            fields.Add(qty);

            var lplComp = new UDOTableField();
            lplComp.SetName("LplComp");
            lplComp.SetDescription("License Plate Component");
            lplComp.SetType(BoFieldTypes.db_Numeric);
            // LplComp is numeric with edit size 1, so it holds a single digit.
            lplComp.SetEditSize(1);
            fields.Add(lplComp);

            var parentLicensePlate = new UDOTableField();
            parentLicensePlate.SetName("LplCode");
            parentLicensePlate.SetDescription("License Plate Code");
            parentLicensePlate.SetType(BoFieldTypes.db_Alpha);
            // LplCode has edit size 8, the same as LplCode in the header table, so a header plate
            // code fits here unchanged.
            parentLicensePlate.SetEditSize(8);
            fields.Add(parentLicensePlate);

            var licensePlateItmsCode = new UDOTableField();
            licensePlateItmsCode.SetName("LplItmsCode");
            licensePlateItmsCode.SetDescription("License Plate Items Code");
            licensePlateItmsCode.SetType(BoFieldTypes.db_Numeric);
            licensePlateItmsCode.SetEditSize(10);
            fields.Add(licensePlateItmsCode);

            var mngType = new UDOTableField();
            mngType.SetName("MngType");
            mngType.SetDescription("Manage Type");
            mngType.SetType(BoFieldTypes.db_Alpha);
            mngType.SetEditSize(15);
            fields.Add(mngType);

            var qtySel = new UDOTableField();
            qtySel.SetName("QtySel");
            qtySel.SetDescription("Quantity Selected");
            qtySel.SetType(BoFieldTypes.db_Float);
            qtySel.SetSubType(BoFldSubTypes.st_Quantity);
            qtySel.SetEditSize(10);
            fields.Add(qtySel);

            var qtyLeft = new UDOTableField();
            qtyLeft.SetName("QtyLeft");
            qtyLeft.SetDescription("Quantity Left");
            qtyLeft.SetType(BoFieldTypes.db_Float);
            qtyLeft.SetSubType(BoFldSubTypes.st_Quantity);
            qtyLeft.SetEditSize(10);
            // Nothing in the table definition ties QtyLeft to Qty and QtySel, so any relation
            // between the three depends on the code that writes the rows.
            fields.Add(qtyLeft);
            return fields;
        }
    }
}
