/*
 * Defines a master-data user-defined object for test protocol groups, with three user fields, a
 * unique index on the group code and one authorization entry. CreateUDOTable gathers the fields,
 * find columns and keys from the three private builders into one UDOTable. It then sets the
 * registration flags and attaches the authorization list. SetChildTables adds nothing, so the
 * object has no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.TestProtocolGroup
{
    [TableInstall]
    public partial class TestProtocolGroupTable : UDOManager
    {
        public TestProtocolGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Holds the single permission entry for this object, nested under the ProcessForce
            // authorization built at the end of this method.
            var authorizationsList = new List<DocumentAuthorizationInfo>();
            // This permission entry comes under "DORBEFEN_QCSET", whereas the pool's entry comes
            // under "DORBEFEN_QCONTR"; both belong to the same ProcessForce parent.
            authorizationsList.Add(new DocumentAuthorizationInfo(TableName, "Test Protocol Groups", "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));


            // The master-data table type gives the table the Code and Name system columns, which
            // is why the find columns start with Code instead of DocEntry.
            var udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys());

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            // Only logging, find and delete are switched on; archive, cancel, close, year transfer
            // and the generated default form are all off for this object.
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationsList);
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Field names are given without the U_ prefix, which SAP Business One adds when it creates
        /// user fields, so the find columns below refer to them as U_GrpCode, U_GrpName and
        /// U_GrpRemarks.
        /// </summary>
        private List<IUDOField> DefineHeaderFields()
        {
            var list = new List<IUDOField>();

            var GrpCode = new UDOTableField();
            GrpCode.SetName("GrpCode");
            GrpCode.SetDescription("Test Protocol Group Code");
            GrpCode.SetType(BoFieldTypes.db_Alpha);
            GrpCode.SetEditSize(20);
            list.Add(GrpCode);

            var GrpName = new UDOTableField();
            GrpName.SetName("GrpName");
            GrpName.SetDescription("Test Protocol Group Name");
            GrpName.SetType(BoFieldTypes.db_Alpha);
            GrpName.SetEditSize(100);
            list.Add(GrpName);

            var GrpRemarks = new UDOTableField();
            GrpRemarks.SetName("GrpRemarks");
            GrpRemarks.SetDescription("Test Protocol Group Remarks");
            // The memo field is left without an edit size, unlike the two alpha fields above it.
            GrpRemarks.SetType(BoFieldTypes.db_Memo);
            list.Add(GrpRemarks);

            return list;
        }

        private List<IUDOFindColumn> DefineFindColumns()
        {
            var list = new List<IUDOFindColumn>();

            var Code = new UDOFindColumn();
            Code.SetColumnAlias("Code");
            Code.SetColumnDescription("Code");
            list.Add(Code);

            var GrpCode = new UDOFindColumn();
            GrpCode.SetColumnAlias("U_GrpCode");
            GrpCode.SetColumnDescription("Test Protocol Group Code");
            list.Add(GrpCode);

            var GrpName = new UDOFindColumn();
            GrpName.SetColumnAlias("U_GrpName");
            GrpName.SetColumnDescription("Test Protocol Group Name");
            list.Add(GrpName);

            var GrpRemarks = new UDOFindColumn();
            GrpRemarks.SetColumnAlias("U_GrpRemarks");
            GrpRemarks.SetColumnDescription("Test Protocol Group Remarks");
            list.Add(GrpRemarks);

            return list;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            var list = new List<IUDOTableKey>();

            // The unique index over GrpCode makes the database reject a second group that reuses
            // an existing group code, in addition to the system Code key.
            var key = new UDOTableKey("Index", TableName, new string[] { "GrpCode" });
            key.Unique = BoYesNoEnum.tYES;
            list.Add(key);

            return list;
        }
    }
}
