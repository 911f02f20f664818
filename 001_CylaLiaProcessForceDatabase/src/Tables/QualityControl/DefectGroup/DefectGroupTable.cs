/*
 * Defines the defect group master-data table that defects point to through their group code.
 * CreateUDOTable combines the field, find-column and key lists from the three private helpers with
 * fixed options and a permission entry. Each helper builds a new list and shares no state with the
 * others. The options and permission node match those of the defect and inspector group tables.
 */
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.DefectGroup
{
    using System.Collections.Generic;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using CylaLia.Core.Connection;
    using SAPbobsCOM;

    [TableInstall]
    public partial class DefectGroupTable : UDOManager
    {
        public DefectGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Uses TableDescription as the permission label, so renaming the table's description
            // also renames the entry users see in the permission tree.
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // The argument order is fields, find columns, name, description, type, then keys.
            IUDOTable udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys());

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;

            // Logging, search and delete are on; archive, cancel, close, year transfer and a
            // default form are off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The same "CT_ProcessForce" top node as the other quality-control tables, so their
            // entries appear together.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos);
            return udoTable;
        }

        /// <summary>
        /// No line tables belong to defect groups.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();
            IUDOField fDefGrpCode = new UDOTableField();
            fDefGrpCode.SetName("DefGrpCode");
            fDefGrpCode.SetDescription("Defect Group Code");
            fDefGrpCode.SetType(BoFieldTypes.db_Alpha);
            // These 20 characters must not exceed the size of the DefGrpCode field in the defect
            // table, or longer group codes would not fit there.
            fDefGrpCode.SetEditSize(20);
            fields.Add(fDefGrpCode);

            IUDOField fDefGrpName = new UDOTableField();
            fDefGrpName.SetName("DefGrpName");
            fDefGrpName.SetDescription("Defect Group Name");
            fDefGrpName.SetType(BoFieldTypes.db_Alpha);
            fDefGrpName.SetEditSize(100);
            fields.Add(fDefGrpName);

            IUDOField fDefGrpRemarks = new UDOTableField();
            fDefGrpRemarks.SetName("DefGrpRemarks");
            fDefGrpRemarks.SetDescription("Defect Group Remarks");
            // Memo type, so there is no edit size.
            fDefGrpRemarks.SetType(BoFieldTypes.db_Memo);
            fields.Add(fDefGrpRemarks);

            return fields;
        }

        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn fFindColumnCode = new UDOFindColumn();
            // The built-in key column, named without the U_ prefix that the user fields get.
            fFindColumnCode.SetColumnAlias("Code");
            fFindColumnCode.SetColumnDescription("Code");
            columns.Add(fFindColumnCode);

            IUDOFindColumn fDefGrpCode = new UDOFindColumn();
            fDefGrpCode.SetColumnAlias("U_DefGrpCode");
            fDefGrpCode.SetColumnDescription("Defect Group Code");
            columns.Add(fDefGrpCode);

            IUDOFindColumn fDefGrpName = new UDOFindColumn();
            fDefGrpName.SetColumnAlias("U_DefGrpName");
            fDefGrpName.SetColumnDescription("Defect Group Name");
            columns.Add(fDefGrpName);

            IUDOFindColumn fDefGrpRemarks = new UDOFindColumn();
            fDefGrpRemarks.SetColumnAlias("U_DefGrpRemarks");
            fDefGrpRemarks.SetColumnDescription("Defect Group Remarks");
            columns.Add(fDefGrpRemarks);

            return columns;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            // A unique index on DefGrpCode means a duplicate group code is refused when it is
            // saved.
            UDOTableKey tableKey = new UDOTableKey("Index", TableName, new[] { "DefGrpCode" });
            tableKey.Unique = BoYesNoEnum.tYES;
            keys.Add(tableKey);

            return keys;
        }
    }
}
