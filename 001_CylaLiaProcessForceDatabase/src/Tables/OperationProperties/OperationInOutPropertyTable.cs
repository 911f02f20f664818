/*
 * Defines a master-data user-defined object for input/output properties of operations.
 * CreateUDOTable builds the three header fields and a unique key on PrpCode through the
 * five-argument constructor. It then assigns four find columns through the UDOFindColumns property
 * and wraps one authorization entry in a "CT_ProcessForce" tree. SetChildTables adds
 * OperationInOutPropertyWordsTable as the one child class name.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.OperationProperties
{
    [TableInstall]
    public partial class OperationInOutPropertyTable : UDOManager
    {
        public OperationInOutPropertyTable(IUIDIConnection con) : base(con)
        {
        }

        /// <summary>
        /// The child is named by a string, so nothing at compile time ties this literal to an
        /// actual class.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[] {"OperationInOutPropertyWordsTable"});
        }

        /// <summary>
        /// Field names are given without the U_ prefix. The find columns refer to them as
        /// U_PrpCode, U_PrpName and U_Remarks.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> currentFields = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("PrpCode");
            field.SetDescription("Property Code");
            field.SetEditSize(20);

            field.SetType(BoFieldTypes.db_Alpha);
            currentFields.Add(field);

            field = new UDOTableField();
            field.SetName("PrpName");
            field.SetDescription("Property Name");
            field.SetEditSize(100);

            field.SetType(BoFieldTypes.db_Alpha);
            currentFields.Add(field);

            field = new UDOTableField();
            field.SetName("Remarks");
            field.SetDescription("Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            currentFields.Add(field);

            return currentFields;
        }

        /// <summary>
        /// The first alias is the table's own Code column, which is why it has no U_ prefix. The
        /// rest point at the user fields from CreateFieldsForTable, including the memo Remarks.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            List<IUDOFindColumn> tempList = new List<IUDOFindColumn>();
            IUDOFindColumn findCol = new UDOFindColumn();
            findCol.SetColumnAlias("Code");
            findCol.SetColumnDescription("Code");
            tempList.Add(findCol);

            findCol = new UDOFindColumn();
            findCol.SetColumnAlias("U_PrpCode");
            findCol.SetColumnDescription("Property Code");
            tempList.Add(findCol);

            findCol = new UDOFindColumn();
            findCol.SetColumnAlias("U_PrpName");
            findCol.SetColumnDescription("Property Name");
            tempList.Add(findCol);

            findCol = new UDOFindColumn();
            findCol.SetColumnAlias("U_Remarks");
            findCol.SetColumnDescription("Remarks");
            tempList.Add(findCol);
            return tempList;
        }

        /// <summary>
        /// A unique key on PrpCode means two property records with the same property code cannot
        /// both be stored, regardless of their Code values.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            UDOTableKey uniqueKey = new UDOTableKey("Index", TableName, new[] {"PrpCode"});
            uniqueKey.Unique = BoYesNoEnum.tYES;
            keys.Add(uniqueKey);

            return keys;
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> l_DocsAuth = new List<DocumentAuthorizationInfo>();
            // Uses the fixed description "I/O Properties for Operations" rather than
            // TableDescription, under the same DORBEFEN_PSET entry as the operation properties.
            l_DocsAuth.Add(new DocumentAuthorizationInfo(TableName, "I/O Properties for Operations", "DORBEFEN_PSET",
                BoUPTOptions.bou_FullReadNone, 4, new[] {ObjectCode}));

            var headerFields = CreateFieldsForTable();
            // This constructor overload takes no find columns, so they are assigned to
            // UDOFindColumns right after it.
            IUDOTable tab = new UDOTable(headerFields, TableName, TableDescription, BoUTBTableType.bott_MasterData,
                CreateKeysCollection());

            tab.UDOFindColumns = CreateFindColumnsList();
            tab.RegisteredUDOName = TableName;
            tab.RegisteredUDOCode = ObjectCode;
            // Cancel, close, default form and year transfer are not set here, so they keep
            // whatever value UDOTable starts with.
            tab.CanArchive = BoYesNoEnum.tYES;
            tab.CanDelete = BoYesNoEnum.tYES;
            tab.CanFind = BoYesNoEnum.tYES;
            tab.CanLog = BoYesNoEnum.tYES;
            // The archive table name is a literal, as in the check list table.
            tab.ArchiveTableName = "DORBEFEN_AIOP";
            tab.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                BoUPTOptions.bou_FullReadNone, l_DocsAuth);

            return tab;
        }
    }
}
