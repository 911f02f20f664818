/*
 * Defines the inspector group master-data table under the quality-control settings permission
 * node. CreateUDOTable builds the UDOTable from three helper lists (header fields, find columns
 * and a unique key) and then fixes the object's capabilities and permission entry. The helpers are
 * independent and return new lists on every call. The layout has a code, a name and remarks, like
 * the defect group table.
 */
namespace CylaLia.ProcessForce.Database.Tables.QualityControl.InspectorGroup
{
    using System.Collections.Generic;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using CylaLia.Core.Connection;
    using SAPbobsCOM;

    [TableInstall]
    public partial class InspectorGroupTable : UDOManager
    {
        public InspectorGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // The permission sits under the "DORBEFEN_QCSET" node with full/read/none options, so
            // quality control settings rights govern who may edit inspector groups.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Inspector Groups", "DORBEFEN_QCSET", BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // The master-data type gives each row a built-in Code column, separate from the
            // InsGrpCode user field.
            IUDOTable udoTable = new UDOTable(DefineHeaderFields(), DefineFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, DefineKeys());

            udoTable.RegisteredUDOName = TableName;
            // The registered object code must match the ObjectCode in the permission entry built
            // above, or the permission would not apply to this object.
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.ArchiveTableName = ArchiveTableName;

            // Changes are logged and rows can be found and deleted; archiving, cancelling, closing
            // and year transfer are off, and no default form is requested.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The list passed here holds the single inspector-group entry.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos);
            return udoTable;
        }

        /// <summary>
        /// Inspector groups have no line tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> DefineHeaderFields()
        {
            List<IUDOField> fields = new List<IUDOField>();
            IUDOField fInsGrpCode = new UDOTableField();
            fInsGrpCode.SetName("InsGrpCode");
            fInsGrpCode.SetDescription("Inspector Group Code");
            fInsGrpCode.SetType(BoFieldTypes.db_Alpha);
            // 20 characters for the code and 100 for the name, the same sizes used by the defect
            // and defect group tables.
            fInsGrpCode.SetEditSize(20);
            fields.Add(fInsGrpCode);

            IUDOField fInsGrpName = new UDOTableField();
            fInsGrpName.SetName("InsGrpName");
            fInsGrpName.SetDescription("Inspector Group Name");
            fInsGrpName.SetType(BoFieldTypes.db_Alpha);
            fInsGrpName.SetEditSize(100);
            fields.Add(fInsGrpName);

            IUDOField fInsGrpRemarks = new UDOTableField();
            fInsGrpRemarks.SetName("InsGrpRemarks");
            fInsGrpRemarks.SetDescription("Inspector Group Remarks");
            fInsGrpRemarks.SetType(BoFieldTypes.db_Memo);
            // Memo fields take no edit size.
            fields.Add(fInsGrpRemarks);

            return fields;
        }

        private List<IUDOFindColumn> DefineFindColumns()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn fFindColumnCode = new UDOFindColumn();
            // The built-in key column, with no U_ prefix.
            fFindColumnCode.SetColumnAlias("Code");
            fFindColumnCode.SetColumnDescription("Code");
            columns.Add(fFindColumnCode);

            IUDOFindColumn fInsGrpCode = new UDOFindColumn();
            // The U_ prefix turns the field name InsGrpCode into its column alias.
            fInsGrpCode.SetColumnAlias("U_InsGrpCode");
            fInsGrpCode.SetColumnDescription("Inspector Group Code");
            columns.Add(fInsGrpCode);

            IUDOFindColumn fInsGrpName = new UDOFindColumn();
            fInsGrpName.SetColumnAlias("U_InsGrpName");
            fInsGrpName.SetColumnDescription("Inspector Group Name");
            columns.Add(fInsGrpName);

            IUDOFindColumn fInsGrpRemarks = new UDOFindColumn();
            fInsGrpRemarks.SetColumnAlias("U_InsGrpRemarks");
            fInsGrpRemarks.SetColumnDescription("Inspector Group Remarks");
            columns.Add(fInsGrpRemarks);

            return columns;
        }

        private List<IUDOTableKey> DefineKeys()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            // A unique index on InsGrpCode blocks two inspector groups with the same code, even
            // though each already has a distinct Code.
            UDOTableKey tableKey = new UDOTableKey("Index", TableName, new[] { "InsGrpCode" });
            tableKey.Unique = BoYesNoEnum.tYES;
            keys.Add(tableKey);

            return keys;
        }
    }
}
