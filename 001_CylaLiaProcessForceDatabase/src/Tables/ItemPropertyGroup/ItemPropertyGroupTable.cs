/*
 * Declares the item property group master-data object and lists the subgroup line table as its
 * child. CreateUDOTable builds the header fields, Find columns and a unique GrpCode index through
 * private helpers. It then sets the capability flags, archive table and an authorization tree
 * nested under CT_ProcessForce. SetChildTables appends the name of ItemPropertyGroupSubgroupsTable
 * to ChildTablesClasses. TableName, TableDescription, ObjectCode and ArchiveTableName come from
 * this partial class.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemPropertyGroup
{
    [TableInstall]
    public partial class ItemPropertyGroupTable : UDOManager
    {
        public ItemPropertyGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Permission entry under the add-on alias DORBEFEN_IDSET with addon permission bit 4. The
            // default is bou_FullReadNone, and it is tied to this object's code, so access follows
            // the user's rights on this object.
            var authList = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Item Property Groups", "DORBEFEN_IDSET",
                    BoUPTOptions.bou_FullReadNone, addonPermissionBit: 4, permissionCodes: new[] {ObjectCode})
            };
            var headerFields = DefineHeaderFields();
            var findColumns = DefineFindColumns();
            var keys = DefineKeys();
            // Same constructor overload as the phrase tables: Find columns come before the table
            // name, and keys come last.
            var headerUdoTable = new UDOTable(headerFields, findColumns, TableName, TableDescription,
                BoUTBTableType.bott_MasterData, keys);
            headerUdoTable.RegisteredUDOName = TableName;
            headerUdoTable.RegisteredUDOCode = ObjectCode;
            // The archive table name is assigned; logging, find and delete are enabled, and the
            // other capabilities stay off.
            headerUdoTable.ArchiveTableName = ArchiveTableName;
            headerUdoTable.CanLog = BoYesNoEnum.tYES;
            headerUdoTable.CanFind = BoYesNoEnum.tYES;
            headerUdoTable.CanArchive = BoYesNoEnum.tNO;
            headerUdoTable.CanCancel = BoYesNoEnum.tNO;
            headerUdoTable.CanDelete = BoYesNoEnum.tYES;
            headerUdoTable.CanClose = BoYesNoEnum.tNO;
            headerUdoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            headerUdoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The permission list is wrapped in the CT_ProcessForce node with the bou_FullReadNone
            // default, the same node the phrase and phrase group tables use.
            headerUdoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, authList);
            return headerUdoTable;
        }

        protected override void SetChildTables()
        {
            // The entry is the subgroup class's name as a plain string, so the compiler does not
            // check it if that class is renamed.
            ChildTablesClasses.AddRange(new[]
            {
                "ItemPropertyGroupSubgroupsTable"
            });
        }

        /// <summary>
        /// Header fields are a 20-character code, a 100-character name and a 250-character
        /// description, the same widths as the subgroup line fields.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            var fields = new List<IUDOField>();
            IUDOField udoField1 = new UDOTableField();
            udoField1.SetName("GrpCode");
            udoField1.SetDescription("Group Code");
            udoField1.SetType(BoFieldTypes.db_Alpha);
            udoField1.SetEditSize(20);
            fields.Add(udoField1);
            IUDOField udoField2 = new UDOTableField();
            udoField2.SetName("GrpName");
            udoField2.SetDescription("Group Name");
            udoField2.SetType(BoFieldTypes.db_Alpha);
            udoField2.SetEditSize(100);
            fields.Add(udoField2);
            IUDOField udoField3 = new UDOTableField();
            udoField3.SetName("GrpDescription");
            udoField3.SetDescription("Group Description");
            udoField3.SetType(BoFieldTypes.db_Alpha);
            udoField3.SetEditSize(250);
            fields.Add(udoField3);
            return fields;
        }

        /// <summary>
        /// Find dialog columns: Code plus the three user fields, referenced with the U_ prefix.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var list = new List<IUDOFindColumn>();
            IUDOFindColumn udoFindColumn1 = new UDOFindColumn();
            udoFindColumn1.SetColumnAlias("Code");
            udoFindColumn1.SetColumnDescription("Code");
            list.Add(udoFindColumn1);
            IUDOFindColumn udoFindColumn2 = new UDOFindColumn();
            udoFindColumn2.SetColumnAlias("U_GrpCode");
            udoFindColumn2.SetColumnDescription("Group Code");
            list.Add(udoFindColumn2);
            IUDOFindColumn udoFindColumn3 = new UDOFindColumn();
            udoFindColumn3.SetColumnAlias("U_GrpName");
            udoFindColumn3.SetColumnDescription("Group Name");
            list.Add(udoFindColumn3);
            IUDOFindColumn udoFindColumn4 = new UDOFindColumn();
            udoFindColumn4.SetColumnAlias("U_GrpDescription");
            udoFindColumn4.SetColumnDescription("Group Description");
            list.Add(udoFindColumn4);
            return list;
        }

        /// <summary>
        /// Declares a unique index named Index on GrpCode, so two property groups cannot share a
        /// group code.
        /// </summary>
        private List<IUDOTableKey> DefineKeys()
        {
            var list = new List<IUDOTableKey>();
            var udoTableKey = new UDOTableKey("Index", TableName, new[] {"GrpCode"});
            udoTableKey.Unique = BoYesNoEnum.tYES;
            list.Add(udoTableKey);
            return list;
        }
    }
}
