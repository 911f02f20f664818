/*
 * Declares the item phrase master-data object for the base UDOManager. The CreateUDOTable override
 * builds the field list, the Find columns and a unique index through three private helpers. It
 * wraps them in a bott_MasterData UDOTable, then sets the object's capability flags, archive table
 * and authorization tree. Table names and the object code come from the constants
 * HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, ARCHIVE_TABLE_NAME and OBJECT_CODE of this partial
 * class. SetChildTables adds nothing, so the object is a single header table with no line tables.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.ItemPhrases
{
    [TableInstall,]
    public partial class ItemPhrases : UDOManager
    {
        public ItemPhrases(IUIDIConnection connection) : base(connection)
        {
        }


        protected override IUDOTable CreateUDOTable()
        {
            // One permission entry under add-on alias DORBEFEN_IDSET with permission bit 4 and
            // default bou_FullReadNone. It is bound to OBJECT_CODE so the rights attach to this
            // object, and it is later nested under the CT_ProcessForce authorization node.
            var authList = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(tableName: HEADER_TABLE_NAME,
                    tableDescription: HEADER_TABLE_DESCRIPTION,
                    addonAlias: "DORBEFEN_IDSET",
                    defaultPermission: BoUPTOptions.bou_FullReadNone,
                    addonPermissionBit: 4, permissionCodes: new[] {OBJECT_CODE})
            };
            var fieldsForHeaderTable = CreateFieldsForHeaderTable();
            var findColumns = CreateFindColumnsList();
            // This constructor overload takes the Find columns before the table name and the key
            // list last; all three helper results are finished lists before it runs.
            var udoTable = new UDOTable(fieldsForHeaderTable, findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION,
                BoUTBTableType.bott_MasterData, keys: CreateKeys());
            // The UDO is registered under the same name as its header table.
            udoTable.RegisteredUDOName = HEADER_TABLE_NAME;
            udoTable.RegisteredUDOCode = OBJECT_CODE;
            // Archiving, delete, find and change logging are enabled. Cancel, close, default form
            // and year transfer stay off.
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = ARCHIVE_TABLE_NAME;
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, authList);

            return udoTable;
        }

        /// <summary>
        /// Builds the columns shown in the object's Find dialog: the system Code column, then
        /// phrase code and phrase description. User fields are referenced here with the U_ prefix,
        /// while CreateFieldsForHeaderTable and CreateKeys use the bare names, so a rename must
        /// change both spellings.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var findColumns = new List<IUDOFindColumn>();
            IUDOFindColumn udoFindColumn = new UDOFindColumn();
            udoFindColumn.SetColumnAlias("Code");
            udoFindColumn.SetColumnDescription("Code");
            findColumns.Add(udoFindColumn);
            IUDOFindColumn udoFindColumn1 = new UDOFindColumn();
            udoFindColumn1.SetColumnAlias("U_PhCode");
            udoFindColumn1.SetColumnDescription("Phrase Code");
            findColumns.Add(udoFindColumn1);
            IUDOFindColumn udoFindColumn2 = new UDOFindColumn();
            udoFindColumn2.SetColumnAlias("U_PhName");
            udoFindColumn2.SetColumnDescription("Phrase Description");
            findColumns.Add(udoFindColumn2);
            return findColumns;
        }

        /// <summary>
        /// Declares one index named Index over PhCode with Unique set to tYES, so two phrases
        /// cannot share a phrase code. The column is named without the U_ prefix.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var udoTableKeyList = new List<IUDOTableKey>();
            var udoTableKey = new UDOTableKey("Index", HEADER_TABLE_NAME, new[] {"PhCode"});
            udoTableKey.Unique = BoYesNoEnum.tYES;
            udoTableKeyList.Add(udoTableKey);

            return udoTableKeyList;
        }

        /// <summary>
        /// Defines eleven user fields in the order they are added. PhCode holds up to 20 characters
        /// and PhName up to 254. ProdOrders, ShipDoc, PickLists, MSDS, PurOrders, Returns and Other
        /// are one-character alpha fields. GrpCode is 20 characters, the same width as GrpCode in
        /// the phrase group table.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var udoFieldList = new List<IUDOField>();
            IUDOField field1 = new UDOTableField();
            field1.SetName("PhCode");
            field1.SetDescription("Phrase Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(20);
            udoFieldList.Add(field1);
            IUDOField field2 = new UDOTableField();
            field2.SetName("PhName");
            field2.SetDescription("Phrase Description");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(254);
            udoFieldList.Add(field2);
            IUDOField field3 = new UDOTableField();
            field3.SetName("ProdOrders");
            field3.SetDescription("Production Orders");
            field3.SetType(BoFieldTypes.db_Alpha);
            field3.SetEditSize(1);
            udoFieldList.Add(field3);
            IUDOField field4 = new UDOTableField();
            field4.SetName("GrpCode");
            field4.SetDescription("Group Code");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(20);
            udoFieldList.Add(field4);
            IUDOField field5 = new UDOTableField();
            field5.SetName("ShipDoc");
            field5.SetDescription("Shipment Documentation");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.SetEditSize(1);
            udoFieldList.Add(field5);
            IUDOField field6 = new UDOTableField();
            field6.SetName("PickLists");
            field6.SetDescription("Pick Lists");
            field6.SetType(BoFieldTypes.db_Alpha);
            field6.SetEditSize(1);
            udoFieldList.Add(field6);
            IUDOField field7 = new UDOTableField();
            field7.SetName("MSDS");
            field7.SetDescription("MSDS");
            field7.SetType(BoFieldTypes.db_Alpha);
            field7.SetEditSize(1);
            udoFieldList.Add(field7);
            IUDOField field8 = new UDOTableField();
            field8.SetName("PurOrders");
            field8.SetDescription("Purchase Orders");
            field8.SetType(BoFieldTypes.db_Alpha);
            field8.SetEditSize(1);
            udoFieldList.Add(field8);
            IUDOField field9 = new UDOTableField();
            field9.SetName("Returns");
            field9.SetDescription("Returns");
            field9.SetType(BoFieldTypes.db_Alpha);
            field9.SetEditSize(1);
            udoFieldList.Add(field9);
            IUDOField field10 = new UDOTableField();
            // Remarks is a memo field and gets no edit size, unlike every alpha field in this
            // list.
            field10.SetName("Remarks");
            field10.SetDescription("Remarks");
            field10.SetType(BoFieldTypes.db_Memo);
            udoFieldList.Add(field10);
            IUDOField field11 = new UDOTableField();
            field11.SetName("Other");
            field11.SetDescription("Other");
            field11.SetType(BoFieldTypes.db_Alpha);
            field11.SetEditSize(1);
            udoFieldList.Add(field11);
            return udoFieldList;
        }

        /// <summary>
        /// Left empty: no child tables are attached to this object.
        /// </summary>
        protected override void SetChildTables()
        {
        }
    }
}
