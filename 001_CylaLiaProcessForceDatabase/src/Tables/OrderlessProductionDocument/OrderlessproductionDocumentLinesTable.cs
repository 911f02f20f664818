/*
 * Defines the line table of the orderless production document as a document-lines user object with
 * thirteen user fields and no indexes. CreateUDOTable takes the fields from CreateFieldsForTable,
 * registers the table under ObjectCode and leaves find off, so searching is done through the
 * header object. The header class names this class in its SetChildTables list. The first six
 * fields match the template line table in name, type and size. The rest hold quantity, warehouse,
 * classification, price and three numeric fields described as MorDocEntry, MorDocNum and MorLine.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionDocument
{
    [TableInstall]
    public partial class OrderlessproductionDocumentLinesTable : UDOManager
    {
        public OrderlessproductionDocumentLinesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            IUDOTable table = new UDOTable(fields, TableName, TableDescription,
                BoUTBTableType.bott_DocumentLines, CreateKeysCollection());
            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is off for the lines, while the header enables it.
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tYES;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tYES;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // Archive name matches the header's "DORBEFEN_APRD" with a trailing 1.
            table.ArchiveTableName = "DORBEFEN_APRD1";
            return table;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            // The sizes of ItemCode, RevCode, RtgCode, ItemType, BomCode and BaseLine equal those
            // in the template line table. Changing one side alone lets a value that fits one table
            // overflow the other.
            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("ItemCode");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            itemCode.SetEditSize(50);
            fields.Add(itemCode);

            IUDOField revCode = new UDOTableField();
            revCode.SetName("RevCode");
            revCode.SetDescription("Revision Code");
            revCode.SetType(BoFieldTypes.db_Alpha);
            revCode.SetEditSize(20);
            fields.Add(revCode);

            IUDOField rtgCode = new UDOTableField();
            rtgCode.SetName("RtgCode");
            rtgCode.SetDescription("Routing Code");
            rtgCode.SetType(BoFieldTypes.db_Alpha);
            rtgCode.SetEditSize(20);
            fields.Add(rtgCode);

            IUDOField itemType = new UDOTableField();
            itemType.SetName("ItemType");
            itemType.SetDescription("Item Type");
            itemType.SetType(BoFieldTypes.db_Alpha);
            // Edit size 1 limits ItemType to a single character.
            itemType.SetEditSize(1);
            fields.Add(itemType);

            IUDOField bomCode = new UDOTableField();
            bomCode.SetName("BomCode");
            bomCode.SetDescription("BomCode");
            bomCode.SetEditSize(50);
            bomCode.SetType(BoFieldTypes.db_Alpha);
            fields.Add(bomCode);

            IUDOField baseLine = new UDOTableField();
            baseLine.SetName("BaseLine");
            baseLine.SetDescription("BaseLine");
            baseLine.SetType(BoFieldTypes.db_Numeric);
            baseLine.SetEditSize(11);
            fields.Add(baseLine);

            IUDOField quantity = new UDOTableField();
            quantity.SetName("Qty");
            quantity.SetDescription("Quantity");
            quantity.SetType(BoFieldTypes.db_Float);
            // Subtype st_Quantity makes SAP Business One apply its quantity decimals to this
            // float, and Price below uses st_Price the same way.
            quantity.SetSubType(BoFldSubTypes.st_Quantity);
            quantity.SetEditSize(20);
            fields.Add(quantity);

            IUDOField whsCode = new UDOTableField();
            whsCode.SetName("WhsCode");
            whsCode.SetDescription("Warehouse");
            whsCode.SetType(BoFieldTypes.db_Alpha);
            whsCode.SetEditSize(20);
            fields.Add(whsCode);

            IUDOField classification = new UDOTableField();
            classification.SetName("Classification");
            classification.SetDescription("Classification");
            classification.SetType(BoFieldTypes.db_Alpha);
            classification.SetEditSize(10);
            fields.Add(classification);

            IUDOField morFactory = new UDOTableField();
            // Stored as U_DocEntry, this user field does not clash with the line table's own
            // system DocEntry column, which ties each line to its header.
            morFactory.SetName("DocEntry");
            morFactory.SetDescription("MorDocEntry");
            morFactory.SetType(BoFieldTypes.db_Numeric);
            morFactory.SetEditSize(10);
            fields.Add(morFactory);

            IUDOField morDocNum = new UDOTableField();
            // Likewise stored as U_DocNum, separate from the header's system DocNum.
            morDocNum.SetName("DocNum");
            morDocNum.SetDescription("MorDocNum");
            morDocNum.SetType(BoFieldTypes.db_Numeric);
            morDocNum.SetEditSize(10);
            fields.Add(morDocNum);

            IUDOField morLine = new UDOTableField();
            morLine.SetName("MorLine");
            morLine.SetDescription("MorLine");
            morLine.SetType(BoFieldTypes.db_Numeric);
            morLine.SetEditSize(10);
            fields.Add(morLine);

            IUDOField price = new UDOTableField();
            price.SetName("Price");
            price.SetDescription("Price");
            price.SetType(BoFieldTypes.db_Float);
            price.SetSubType(BoFldSubTypes.st_Price);
            price.SetEditSize(10);
            fields.Add(price);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // Returned empty, so the line table gets no user-defined index.
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
