/*
 * Defines a master-data user table of item classification groups, each with a code, a name and a
 * memo description. It adds a unique index on the group code and an authorization entry.
 * CreateUDOTable first builds the DocumentAuthorizationInfo list, then passes it to the
 * AuthorizationUDO set on the table, together with the header fields, four find columns and the
 * key list.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemClassificationGroup {
    [TableInstall]
    public partial class ItemClassificationGroupTable : UDOManager {
        public ItemClassificationGroupTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable() {
            // The authorization entry links this table's name and ObjectCode to the label Item
            // Classification Groups with full, read or none options. The list is built before the
            // UDOTable so it can be handed to AuthorizationUDO.
            List<DocumentAuthorizationInfo> lstOfUpdatedFormsID = new List<DocumentAuthorizationInfo>();
            lstOfUpdatedFormsID.Add(new DocumentAuthorizationInfo(TableName, "Item Classification Groups", "DORBEFEN_IDSET", BoUPTOptions.bou_FullReadNone, 42, new string[] {ObjectCode}));

            // As master data, each record is keyed by Code. Find, delete and logging are on, while
            // archive, cancel, close, year transfer and the default form are off.
            IUDOTable udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys()) {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, lstOfUpdatedFormsID)
            };
            return udoTable;
        }

        protected override void SetChildTables() { }

        private List<IUDOField> DefineHeaderFields() {
            List<IUDOField> l = new List<IUDOField>();
            // GrpCode is limited to 20 characters and GrpName to 100. GrpDescription is a memo
            // field, so long text is not cut to a fixed size.
            IUDOField f1 = new UDOTableField {
                Name = "GrpCode",
                Description = "Group Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 20
            };
            l.Add(f1);

            IUDOField f2 = new UDOTableField {
                Name = "GrpName",
                Description = "Group Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            };
            l.Add(f2);

            IUDOField f4 = new UDOTableField {
                Name = "GrpDescription",
                Description = "Group Description",
                Type = BoFieldTypes.db_Memo
            };
            l.Add(f4);

            return l;
        }

        private List<IUDOFindColumn> DefineFindColumns() {
            List<IUDOFindColumn> l = new List<IUDOFindColumn>();
            // Code is the built-in key of master-data tables, so it has no U_ prefix. The other
            // three aliases are the header fields with U_ added.
            IUDOFindColumn f0 = new UDOFindColumn {
                ColumnAlias = "Code",
                ColumnDescription = "Code"
            };
            l.Add(f0);

            IUDOFindColumn f1 = new UDOFindColumn {
                ColumnAlias = "U_GrpCode",
                ColumnDescription = "Group Code"
            };
            l.Add(f1);

            IUDOFindColumn f2 = new UDOFindColumn {
                ColumnAlias = "U_GrpName",
                ColumnDescription = "Group Name"
            };
            l.Add(f2);
            
            IUDOFindColumn f3 = new UDOFindColumn {
                ColumnAlias = "U_GrpDescription",
                ColumnDescription = "Group Description"
            };
            l.Add(f3);
            return l;
        }

        private List<IUDOTableKey> DefineKeys() {
            List<IUDOTableKey> l = new List<IUDOTableKey>();
            // The unique index named Index over GrpCode makes the database reject a second group
            // with the same code; for example, adding GRP1 twice fails on the second insert.
            UDOTableKey k0 = new UDOTableKey("Index", TableName, new[] {"GrpCode"}) {
                Unique = BoYesNoEnum.tYES
            };
            l.Add(k0);

            return l;
        }
    }
}
