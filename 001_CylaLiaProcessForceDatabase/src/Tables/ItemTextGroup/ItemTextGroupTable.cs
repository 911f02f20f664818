using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemTextGroup
{
    [TableInstall]   
    public partial class ItemTextGroupTable : UDOManager
    {
        public ItemTextGroupTable(IUIDIConnection connection)
            : base(connection)
        { 
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Authorization covers only this object code, with full access, read-only or none as
            // the options, under the ProcessForce group set on the table below.
            var documentAuthInfo = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Item Text Groups", "DORBEFEN_IDSET", BoUPTOptions.bou_FullReadNone, 4, new[] {OBJECT_CODE})
            };

            // Each UDM should contain tree values: Fields (columns) and Find columns.
            // First value is header table and is a list of IUDOField objects describing properties of one column in one table - Name, Description, type etc.
            // Second value containst aliases for columns that are displayed in Choose from list.
            var headerFields = CreateFieldsForHeaderTable();
            var aliases = CreateFindColumnsList();

            var keys = CreateKeys();

            IUDOTable udoTable = new UDOTable(headerFields, aliases, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, keys);

            // Needs to be set in order to search for registeredUdo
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

            // The group and the per-document entries are both attached here, so the permissions
            // are created together with the object.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce",
                                                           $"Process Force",
                                                           BoUPTOptions.bou_FullReadNone,
                                                           documentAuthInfo);

            return udoTable;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> aliases = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();

            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            aliases.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_GrpCode");
            column.SetColumnDescription("Group Code");
            aliases.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_GrpName");
            column.SetColumnDescription("Group Name");
            aliases.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_GrpDescription");
            column.SetColumnDescription("Group Description");
            aliases.Add(column);

            

            return aliases;
        }

        private List<IUDOTableKey> CreateKeys()
        {
            var keys = new List<IUDOTableKey>();

            // Group codes must be unique; the key names the field without its U_ prefix.
            var key = new UDOTableKey("Index", HEADER_TABLE_NAME, new[] { "GrpCode" });
            key.Unique = BoYesNoEnum.tYES;
            keys.Add(key);

            return keys;
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> headerFields = new List<IUDOField>();

            // Each field (column) is separate IUDOField object
            IUDOField field = new UDOTableField();

            // If header table contains more than one user field (UDF) (columns in format "U_[value]") and one user key (UK) (column name "Code"), then pass all but starting "U_" to SetName
            field.SetName("GrpCode");
            field.SetDescription("Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            // The group code is limited to twenty characters and is the column of the unique
            // index.
            field.SetEditSize(20);
            
            headerFields.Add(field);

            field = new UDOTableField();
            
            field.SetName("GrpName");
            field.SetDescription("Group Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            
            headerFields.Add(field);

            field = new UDOTableField();

            field.SetName("GrpDescription");
            field.SetDescription("Group Description");
            // A memo field takes no edit size, and it is still listed as a search column.
            field.SetType(BoFieldTypes.db_Memo);
            
            headerFields.Add(field);

          

            return headerFields;
        }

        protected override void SetChildTables()
        {
            // An empty array is added, so this object has no child tables, the same as the others
            // that leave this method empty.
            ChildTablesClasses.AddRange(new string[] { });
        }
    }
}
