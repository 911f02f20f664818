/*
 * Declares the item phrase group master-data object. CreateUDOTable builds the fields and Find
 * columns through private helpers and passes an empty key list. It returns a bott_MasterData
 * UDOTable with its flags, archive table and authorization set. HEADER_TABLE_NAME,
 * HEADER_TABLE_DESCRIPTION, ARCHIVE_TABLE_NAME and OBJECT_CODE are constants of this partial
 * class. SetChildTables adds an empty array, so the object has no line tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemPhrasesGroup
{
    [TableInstall]
    public partial class ItemPhrasesGroupTable : UDOManager
    {
        public ItemPhrasesGroupTable(IUIDIConnection connection) : base(connection)
        {
        }


        protected override IUDOTable CreateUDOTable()
        {
            // Uses the same add-on alias, permission bit 4 and bou_FullReadNone default as the
            // phrase table. The description here is the fixed text "Item Phrase Groups" rather
            // than HEADER_TABLE_DESCRIPTION, and the entry is bound to OBJECT_CODE.
            var authList = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(tableName: HEADER_TABLE_NAME,
                    tableDescription: "Item Phrase Groups",
                    addonAlias: "DORBEFEN_IDSET",
                    defaultPermission: BoUPTOptions.bou_FullReadNone,
                    addonPermissionBit: 4, permissionCodes: new[] {OBJECT_CODE})
            };
            var headerFields = CreateFieldsForHeaderTable();
            var findColumns = CreateFindColumnsList();
            // The key list goes in positionally as the last argument; CreateKeys returns it empty.
            var headerUdoTable = new UDOTable(headerFields, findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION,
                BoUTBTableType.bott_MasterData, CreateKeys());
            headerUdoTable.RegisteredUDOName = HEADER_TABLE_NAME;
            headerUdoTable.RegisteredUDOCode = OBJECT_CODE;
            // Delete, find and change logging are enabled; archive, cancel, close, default form
            // and year transfer stay off.
            headerUdoTable.CanArchive = BoYesNoEnum.tNO;
            headerUdoTable.CanCancel = BoYesNoEnum.tNO;
            headerUdoTable.CanClose = BoYesNoEnum.tNO;
            headerUdoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            headerUdoTable.CanDelete = BoYesNoEnum.tYES;
            headerUdoTable.CanFind = BoYesNoEnum.tYES;
            headerUdoTable.CanLog = BoYesNoEnum.tYES;
            headerUdoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The permission list is wrapped in the same CT_ProcessForce node used by the phrase
            // table.
            headerUdoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, authList);
            headerUdoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            return headerUdoTable;
        }

        /// <summary>
        /// Find dialog columns: Code plus the three user fields, written with the U_ prefix that
        /// the field definitions leave out.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn udoFindColumn1 = new UDOFindColumn();
            udoFindColumn1.SetColumnAlias("Code");
            udoFindColumn1.SetColumnDescription("Code");
            findColumns.Add(udoFindColumn1);
            IUDOFindColumn udoFindColumn2 = new UDOFindColumn();
            udoFindColumn2.SetColumnAlias("U_GrpCode");
            udoFindColumn2.SetColumnDescription("Group Code");
            findColumns.Add(udoFindColumn2);
            IUDOFindColumn udoFindColumn3 = new UDOFindColumn();
            udoFindColumn3.SetColumnAlias("U_GrpName");
            udoFindColumn3.SetColumnDescription("Group Name");
            findColumns.Add(udoFindColumn3);
            IUDOFindColumn udoFindColumn4 = new UDOFindColumn();
            udoFindColumn4.SetColumnAlias("U_GrpDescription");
            udoFindColumn4.SetColumnDescription("Group Description");
            findColumns.Add(udoFindColumn4);
            return findColumns;
        }

        /// <summary>
        /// Returns an empty list, so no index is declared on this table. Unlike PhCode on the
        /// phrase table, GrpCode has no unique key here.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var udoTableKeyList = new List<IUDOTableKey>();

            return udoTableKeyList;
        }

        /// <summary>
        /// GrpCode is 20 characters, matching the GrpCode field on the phrase table, and GrpName
        /// allows 100.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var udoFieldList = new List<IUDOField>();
            IUDOField udoField1 = new UDOTableField();
            udoField1.SetName("GrpCode");
            udoField1.SetDescription("Group Code");
            udoField1.SetType(BoFieldTypes.db_Alpha);
            udoField1.SetEditSize(20);
            udoFieldList.Add(udoField1);
            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("GrpName");
            udoField2.SetDescription("Group Name");
            udoField2.SetType(BoFieldTypes.db_Alpha);
            udoField2.SetEditSize(100);
            udoFieldList.Add(udoField2);
            IUDOField udoField3 = new UDOTableField();
            // The description is a memo field, and its edit size is set explicitly to zero.
            udoField3.SetName("GrpDescription");
            udoField3.SetDescription("Group Description");
            udoField3.SetType(BoFieldTypes.db_Memo);
            udoField3.SetEditSize(0);
            udoFieldList.Add(udoField3);
            return udoFieldList;
        }

        protected override void SetChildTables()
        {
            // Adding an empty array leaves ChildTablesClasses unchanged.
            ChildTablesClasses.AddRange(new string[] { });
        }
    }
}
