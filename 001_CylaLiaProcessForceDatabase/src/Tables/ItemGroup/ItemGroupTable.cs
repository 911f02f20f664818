/*
 * Defines the Item Groups master-data object. CreateUDOTable gets the header fields, the find
 * columns and a unique key from three private builders, wraps them in a UDOTable, and sets its
 * registration, allowed operations, archive table and an authorization tree under CT_ProcessForce.
 * The builders must agree on names: the key uses the bare field name GrpCode, while the find
 * columns use the U_-prefixed names that SAP Business One gives user fields. Renaming a field in
 * CreateFieldsForHeaderTable therefore means updating both of the other builders. SetChildTables
 * is empty, so the object has header data only.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemGroup
{
    [TableInstall]
    public partial class ItemGroupTable : UDOManager
    {
        public ItemGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // One authorization entry, tied to this object's code and filed under DORBEFEN_IDSET,
            // defaulting to bou_FullReadNone.
            var documentAuthorizationsList = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(HEADER_TABLE_NAME, "Item Groups", "DORBEFEN_IDSET", BoUPTOptions.bou_FullReadNone,
                    4, new[] {OBJECT_CODE}),
            };

            var _headerFields = CreateFieldsForHeaderTable();
            var _findColumns = CreateFindColumnsList();
            // Archive, delete, find and logging are enabled, while cancel, close, year transfer
            // and the generated default form are disabled. The AuthorizationUDO places the single
            // entry above under a CT_ProcessForce parent, which also defaults to bou_FullReadNone.
            var udoTable = new UDOTable(_headerFields, _findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys())
                               {
                                   RegisteredUDOName = HEADER_TABLE_NAME,
                                   RegisteredUDOCode = OBJECT_CODE,
                                   CanArchive = BoYesNoEnum.tYES,
                                   CanCancel = BoYesNoEnum.tNO, 
                                   CanClose = BoYesNoEnum.tNO, 
                                   CanCreateDefaultForm = BoYesNoEnum.tNO, 
                                   CanDelete = BoYesNoEnum.tYES, 
                                   CanFind = BoYesNoEnum.tYES, 
                                   CanLog = BoYesNoEnum.tYES, 
                                   CanYearTransfer = BoYesNoEnum.tNO,
                                   ArchiveTableName = ARCHIVE_TABLE_NAME,
                                   Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationsList)
                               };
            return udoTable;
        }

        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var _findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn _col = new UDOFindColumn();
            // Code is the built-in key column of a master-data table and so has no U_ prefix; the
            // next two columns are the user fields GrpCode and GrpName.
            _col.SetColumnAlias("Code");
            _col.SetColumnDescription("Code");
            _findColumns.Add(_col);

            // A new UDOFindColumn is created before each add, so every list entry is its own
            // object; reusing the first instance would add one object three times, holding only
            // the last alias.
            _col = new UDOFindColumn();
            _col.SetColumnAlias("U_GrpCode");
            _col.SetColumnDescription("Group Code");
            _findColumns.Add(_col);

            _col = new UDOFindColumn();
            _col.SetColumnAlias("U_GrpName");
            _col.SetColumnDescription("Group Description");
            _findColumns.Add(_col);

            return _findColumns;
        }

        private List<IUDOTableKey> CreateKeys()
        {
            var keys = new List<IUDOTableKey>();
            // The unique index named Index covers GrpCode, so two item groups can't share a group
            // code even though each row also has its own Code.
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
            field.SetDescription("Group Description");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(254);
            fields.Add(field);

            field = new UDOTableField();
            // ProdOrders and the fields from ShipDoc through Other are all one-character
            // alphanumeric fields.
            field.SetName("ProdOrders");
            field.SetDescription("Production Orders");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            // GGrpCode is 20 characters wide, the same as GrpCode in ItemGroupGroupTable, so any
            // code stored there fits here.
            field.SetName("GGrpCode");
            field.SetDescription("Group Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("ShipDoc");
            field.SetDescription("Shipment Documentation");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("PickLists");
            field.SetDescription("Pick Lists");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("MSDS");
            field.SetDescription("MSDS");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("PurOrders");
            field.SetDescription("Purchase Orders");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Returns");
            field.SetDescription("Returns");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Other");
            field.SetDescription("Other");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            fields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            // Remarks is a memo field, so no edit size is set for it.
            field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            return fields;
        }

        /// <summary>
        /// No child tables are registered, so item groups have no line tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
