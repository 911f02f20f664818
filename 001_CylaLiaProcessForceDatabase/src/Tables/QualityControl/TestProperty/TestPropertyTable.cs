/*
 * Defines the test property master data object. CreateUDOTable combines the header fields, find
 * columns and unique key from the private Define methods with the object flags and an
 * authorization entry into a bott_MasterData UDOTable. SetChildTables links two line tables, the
 * words table and the business partner relations table, so each test property can carry rows of
 * both. Every header user field has the TestPrp prefix, and the find columns refer to these fields
 * with the U_ prefix that SAP Business One gives user fields.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProperty
{
    [TableInstall]

    public partial class TestPropertyTable : UDOManager
    {
        public TestPropertyTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The authorization entry uses the literal caption Test Properties rather than
            // TableDescription, and is grouped under DORBEFEN_QCSET like the sampling object.
            var AuthDefinition = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Test Properties", "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };
            List<IUDOField> childFields = DefineHeaderFields();
            List<IUDOFindColumn> findColumns = DefineFindColumns();
            List<IUDOTableKey> keys = DefineKeys();

            var result = new UDOTable(childFields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, keys)
            {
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
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, AuthDefinition)

            };

            return result;
        }

        protected override void SetChildTables()
        {
            // Child tables are named by class name as text, so the compiler does not check them.
            // Renaming either class means changing this list too.
            ChildTablesClasses.AddRange(new[] {
                "TestPropertyWordsTable", "TestPropertyBusinessPartnerRelationsTable"
            });
        }

        private List<IUDOField> DefineHeaderFields()
        {
            var result = new List<IUDOField>();

            // Code and group code allow 20 characters, the name allows 100, and remarks are memo
            // text.
            IUDOField field = new UDOTableField();
            field.SetName("TestPrpCode");
            field.SetDescription("Test Property Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("TestPrpName");
            field.SetDescription("Test Property Name");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(100);
            result.Add(field);

            field = new UDOTableField();
            field.SetName("TestPrpRemarks");
            field.SetDescription("Test Property Remarks");
            field.SetType(BoFieldTypes.db_Memo);
            result.Add(field);

            field = new UDOTableField();
            // The group code is stored as plain text; nothing here ties it to another table.
            field.SetName("TestPrpGrpCode");
            field.SetDescription("Test Property Group Code");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(20);
            result.Add(field);
            return result;
        }
        private List<IUDOFindColumn> DefineFindColumns()
        {
            var result = new List<IUDOFindColumn>();
            // The built-in Code column comes first, followed by all four user fields, so every
            // header field is searchable.
            IUDOFindColumn field = new UDOFindColumn();
            field.SetColumnAlias("Code");
            field.SetColumnDescription("Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_TestPrpCode");
            field.SetColumnDescription("Test Property Code");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_TestPrpName");
            field.SetColumnDescription("Test Property Name");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_TestPrpRemarks");
            field.SetColumnDescription("Test Property Remarks");
            result.Add(field);

            field = new UDOFindColumn();
            field.SetColumnAlias("U_TestPrpGrpCode");
            field.SetColumnDescription("Test Property Group Code");
            result.Add(field);
            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();
            // Unique on TestPrpCode, so a second property with the same code is rejected even if
            // its built-in Code differs.
            result.Add(new UDOTableKey("Index", TableName, "TestPrpCode") { Unique = BoYesNoEnum.tYES });
            return result;
        }
    }
}
