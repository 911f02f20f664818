/*
 * CreateUDOTable assembles three header fields, four find columns and a unique key on
 * TestPrpGrpCode into a UDOTable, then fixes its flags and a single permission entry labelled
 * "Test Property Groups". Field names, find aliases and the key column all derive from the same
 * three names.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestPropertyGroup
{
    /// <summary>
    /// Master data object for test property groups, with no child tables; registered under
    /// ObjectCode and guarded by the DORBEFEN_QCSET permission.
    /// </summary>
    [TableInstall]
    public partial class TestPropertyGroupTable : UDOManager
    {
        /// <summary>
        /// No state of its own; the connection is passed directly to UDOManager.
        /// </summary>
        public TestPropertyGroupTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds a new table description each time it is called, because the Define helpers return
        /// new lists.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var authorizations = new List<DocumentAuthorizationInfo>
            {
                new DocumentAuthorizationInfo(TableName, "Test Property Groups", "DORBEFEN_QCSET", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, ObjectCode)
            };

            var table = new UDOTable(
                DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_MasterData, DefineKeys());

            table.RegisteredUDOName = TableName;
            table.RegisteredUDOCode = ObjectCode;
            table.ArchiveTableName = ArchiveTableName;
            // Change log, find and delete are on; archive, cancel, close, year transfer and
            // default form generation are off.
            table.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanFind = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            table.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            table.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // Wraps the one permission entry in the CT_ProcessForce group, with the same
            // FullReadNone options.
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizations);

            return table;
        }

        protected override void SetChildTables()
        {
            // No child tables needed
        }

        /// <summary>
        /// Names are unprefixed here; the find columns refer to them with U_ in front, so
        /// TestPrpGrpCode becomes U_TestPrpGrpCode.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> result = new List<IUDOField>();

            IUDOField field = new UDOTableField();
            field.SetName("TestPrpGrpCode");
            field.SetDescription("Test Property Group Code");
            field.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // A group code can be at most 20 characters, and it is also the column that carries
            // the unique key.
            field.SetEditSize(20);
            result.Add(field);

            IUDOField field2 = new UDOTableField();
            field2.SetName("TestPrpGrpName");
            field2.SetDescription("Test Property Group Name");
            field2.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            result.Add(field2);

            IUDOField field3 = new UDOTableField();
            field3.SetName("TestPrpGrpRemarks");
            field3.SetDescription("Test Property Group Remarks");
            // Memo type, so no edit size is set, unlike the two alphanumeric fields above.
            field3.SetType(SAPbobsCOM.BoFieldTypes.db_Memo);
            result.Add(field3);

            return result;
        }

        /// <summary>
        /// Code is the built-in column; the other three aliases must match the header field names
        /// after their U_ prefix.
        /// </summary>
        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> result = new List<IUDOFindColumn>();

            IUDOFindColumn column;

            column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_TestPrpGrpCode");
            column.SetColumnDescription("Test Property Group Code");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_TestPrpGrpName");
            column.SetColumnDescription("Test Property Group Name");
            result.Add(column);

            column = new UDOFindColumn();
            column.SetColumnAlias("U_TestPrpGrpRemarks");
            column.SetColumnDescription("Test Property Group Remarks");
            result.Add(column);

            return result;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var result = new List<IUDOTableKey>();

            // The key is unique, so a second group with an existing TestPrpGrpCode is refused. The
            // column is named without the U_ prefix.
            var key = new UDOTableKey("Index", TableName, "TestPrpGrpCode")
            {
                Unique = SAPbobsCOM.BoYesNoEnum.tYES
            };
            result.Add(key);

            return result;
        }
    }
}
