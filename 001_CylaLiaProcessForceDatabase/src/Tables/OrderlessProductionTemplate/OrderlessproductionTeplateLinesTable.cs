/*
 * Defines the line table of the orderless production template as a master-data-lines user object
 * with six user fields and no indexes. CreateUDOTable takes its fields from CreateFieldsForTable,
 * registers the table under ObjectCode and leaves find off, which the template header enables
 * instead. The header lists this class by name in its SetChildTables. The six fields repeat the
 * first six of the document line table with the same types and sizes.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OrderlessProductionTemplate
{
    [TableInstall]
    public partial class OrderlessproductionTeplateLinesTable : UDOManager
    {
        public OrderlessproductionTeplateLinesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            IUDOTable table = new UDOTable(fields, TableName, TableDescription,
                BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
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
            // Archive name pairs with the header's "DORBEFEN_APRT" by a trailing 1; renaming one
            // without the other splits header and line archives.
            table.ArchiveTableName = "DORBEFEN_APRT1";
            return table;
        }

        protected override void SetChildTables()
        {

        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField itemCode = new UDOTableField();
            itemCode.SetName("ItemCode");
            itemCode.SetDescription("ItemCode");
            itemCode.SetType(BoFieldTypes.db_Alpha);
            // ItemCode and BomCode allow 50 characters, RevCode and RtgCode 20, and these values
            // must stay equal to the document lines for values to fit in both.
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
            // Edit size 1 keeps ItemType to one character.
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
            // BaseLine is numeric with width 11, the same as in the document lines.
            baseLine.SetEditSize(11);
            fields.Add(baseLine);

            return fields;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            // Returned empty, so no index is created for the template lines.
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
