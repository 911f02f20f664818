/*
 * Defines the Item Group Groups master-data object in the same way as the item group table.
 * CreateUDOTable builds three header fields, four find columns and a unique GrpCode key, then sets
 * registration, permitted operations and a CT_ProcessForce authorization entry on the resulting
 * UDOTable. The find column aliases carry the U_ prefix on the field names from
 * CreateFieldsForHeaderTable, and the key uses the bare GrpCode, so these three places must change
 * together.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemGroupGroup
{
    [TableInstall]
    public partial class ItemGroupGroupTable: UDOManager
    {
        public ItemGroupGroupTable(IUIDIConnection connection) : base(connection)
        {
        }
        protected override IUDOTable CreateUDOTable()
        {
            var documentAuthorizationsList = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Item Group Groups", "DORBEFEN_IDSET", BoUPTOptions.bou_FullReadNone,
                    4, new[] {OBJECT_CODE}),
            };

            var _headerFields = CreateFieldsForHeaderTable();
            var _findColumns = CreateFindColumnsList();
            var udoTable = new UDOTable(_headerFields, _findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys());
            udoTable.RegisteredUDOName = HEADER_TABLE_NAME;
            udoTable.RegisteredUDOCode = OBJECT_CODE;
            // Archiving is off here, unlike in ItemGroupTable; delete, find and logging stay on,
            // and no default form is generated.
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            // The authorization tree matches the one in ItemGroupTable: one entry for this object,
            // defaulting to bou_FullReadNone under the CT_ProcessForce parent.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationsList);
            return udoTable;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var _findColumns = new List<IUDOFindColumn>();

            // Each column is a fresh UDOFindColumn, so the four entries stay separate objects in
            // the list.
            IUDOFindColumn _col = new UDOFindColumn();
            _col.SetColumnAlias("Code");
            _col.SetColumnDescription("Code");
            _findColumns.Add(_col);

            _col = new UDOFindColumn();
            _col.SetColumnAlias("U_GrpCode");
            _col.SetColumnDescription("Group Code");
            _findColumns.Add(_col);

            _col = new UDOFindColumn();
            _col.SetColumnAlias("U_GrpName");
            _col.SetColumnDescription("Group Name");
            _findColumns.Add(_col);

            _col = new UDOFindColumn();
            _col.SetColumnAlias("U_GrpDescription");
            _col.SetColumnDescription("Group Description");
            _findColumns.Add(_col);

            return _findColumns;
        }

        private List<IUDOTableKey> CreateKeys()
        {
            var keys = new List<IUDOTableKey>();
            // GrpCode must be unique across rows, and its 20-character width matches GGrpCode in
            // ItemGroupTable.
            var key = new UDOTableKey("Index", HEADER_TABLE_NAME, new[] { "GrpCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);
            return keys;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var fields = new List<IUDOField>();
            IUDOField field;
            field = new UDOTableField();
            field.SetName("GrpCode");
            field.SetDescription("Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("GrpName");
            field.SetDescription("Group Name");
            field.SetType(BoFieldTypes.db_Alpha);
            // Group names here allow 100 characters, against 254 for GrpName in ItemGroupTable.
            field.SetEditSize(100);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("GrpDescription");
            field.SetDescription("Group Description");
            // A memo field takes no edit size, so none is set.
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            return fields;
        }

        protected override void SetChildTables()
        {
            // Adding an empty array leaves ChildTablesClasses unchanged, so this object has no
            // child tables.
            ChildTablesClasses.AddRange(new string[0]);
        }
    }
}
