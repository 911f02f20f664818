using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemText
{
    /// <summary>
    /// Master-data table for item texts (menu DORBEFEN_39). Its name and object code are the ones
    /// ChangeRemarksFieldsIntoMemo gives for its Remarks field (DORBEFEN_OITX, DORBEFEN_IText); the
    /// text code is what the item details' text lines (U_TxtCode) look the text up by, the group
    /// code the item text group's Code the screen sets.
    /// </summary>
    [TableInstall]
    public class ItemTextTable : UDOManager
    {
        public ItemTextTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override string TableName => "DORBEFEN_OITX";

        protected override string TableDescription => "Item Texts";

        protected override string ObjectCode => "DORBEFEN_IText";

        protected override IUDOTable CreateUDOTable()
        {
            var documentAuthInfo = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, "DORBEFEN_IDSET", BoUPTOptions.bou_FullReadNone, 4, new[] {OBJECT_CODE})
            };

            IUDOTable udoTable = new UDOTable(CreateFieldsForHeaderTable(), CreateFindColumnsList(), HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());

            udoTable.RegisteredUDOName = HEADER_TABLE_NAME;
            udoTable.RegisteredUDOCode = OBJECT_CODE;

            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;

            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;

            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthInfo);

            return udoTable;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var aliases = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            aliases.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_TxtCode");
            column.SetColumnDescription("Text Code");
            aliases.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_GrpCode");
            column.SetColumnDescription("Group Code");
            aliases.Add(column);

            return aliases;
        }

        private List<IUDOTableKey> CreateKeys()
        {
            // Text codes are unique: the item details find a text by its code alone.
            var key = new UDOTableKey("Index", HEADER_TABLE_NAME, new[] { "TxtCode" });
            key.Unique = BoYesNoEnum.tYES;
            return new List<IUDOTableKey> { key };
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("TxtCode");
            field.SetDescription("Text Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // As wide as the item details' text code (U_TxtCode of DORBEFEN_IDT7).
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("GrpCode");
            field.SetDescription("Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            // A memo field takes no edit size.
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            return fields;
        }

        protected override void SetChildTables()
        {
        }
    }
}
