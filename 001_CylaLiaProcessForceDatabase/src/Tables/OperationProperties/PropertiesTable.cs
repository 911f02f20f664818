/*
 * Defines the master-data user-defined object for operation properties. CreateUDOTable collects
 * one authorization entry, three header fields, four find columns and a unique key on OprPrpCode,
 * passing fields, find columns and keys together to the six-argument UDOTable constructor. It then
 * sets registration under ObjectCode, every behaviour flag, a literal archive table name and the
 * authorization tree. SetChildTables adds OperationPropertiesWordsTable as its one child class
 * name. Its layout mirrors OperationInOutPropertyTable, but with OprPrp-prefixed field names and
 * its own table.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OperationProperties
{
    [TableInstall]
    public partial class PropertiesTable : UDOManager
    {
        public PropertiesTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The authorization entry is built first but only attached at the end. It uses
        /// TableDescription, whereas the in/out property table uses a fixed label.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> l_DocsAuth = new List<DocumentAuthorizationInfo>();
            // Grants the UDO's object code an entry under the DORBEFEN_PSET authorization, so users
            // can be given full, read-only or no access to it.
            l_DocsAuth.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PSET",
                BoUPTOptions.bou_FullReadNone, 4, new[] {ObjectCode}));

            List<IUDOField> headerFields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findFields = CreateFindColumnsCollection();

            IUDOTable udoTable = new UDOTable(headerFields, findFields, TableName, TableDescription,
                BoUTBTableType.bott_MasterData, CreateKeysCollection());

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Every flag is set explicitly here, unlike in the in/out table. Log, find, archive,
            // delete and close are on, while cancel, default form and year transfer are off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_APRO";
            // The entry goes under the same "CT_ProcessForce" root and option set used by the
            // nutrient and in/out property tables.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, l_DocsAuth);

            return udoTable;
        }

        protected override void SetChildTables()
        {
            //add child tables
            ChildTablesClasses.AddRange(new[] {"OperationPropertiesWordsTable"});
        }

        /// <summary>
        /// Field names carry the OprPrp prefix. The key below uses them as they are, and the find
        /// aliases add U_ in front.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fieldCollection = new List<IUDOField>();

            IUDOField currentField = new UDOTableField();
            currentField.SetName("OprPrpCode");
            currentField.SetDescription("Property Code");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(20);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("OprPrpName");
            currentField.SetDescription("Property Name");
            currentField.SetType(BoFieldTypes.db_Alpha);
            currentField.SetEditSize(100);
            fieldCollection.Add(currentField);

            currentField = new UDOTableField();
            currentField.SetName("OprPrpRemarks");
            currentField.SetDescription("Property Remarks");
            currentField.SetType(BoFieldTypes.db_Memo);
            fieldCollection.Add(currentField);


            return fieldCollection;
        }

        /// <summary>
        /// Code is the table's own key column, and the other three aliases are the U_-prefixed user
        /// fields. Together they make all three header fields, including the memo remarks,
        /// available as find columns.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> collection = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            collection.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_OprPrpCode");
            column.SetColumnDescription("Property Code");
            collection.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_OprPrpName");
            column.SetColumnDescription("Property Name");
            collection.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_OprPrpRemarks");
            column.SetColumnDescription("Remarks");
            collection.Add(column);


            return collection;
        }

        /// <summary>
        /// The unique key on OprPrpCode means a second record with an existing property code cannot
        /// be stored, independent of the Code value.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keyList = new List<IUDOTableKey>();


            UDOTableKey currentKey = new UDOTableKey("Index", TableName, new[] {"OprPrpCode"});
            currentKey.Unique = BoYesNoEnum.tYES;
            keyList.Add(currentKey);

            return keyList;
        }
    }
}
