/*
 * Defines a searchable master-data user table of resource groups, each with a code of up to 20
 * characters and a name of up to 100. CreateUDOTable assembles the two fields, three find columns,
 * a unique index on the group code and one authorization entry. It then sets registration and
 * capability flags on the resulting UDOTable. The helper methods only build and return lists, and
 * SetChildTables contributes no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    [TableInstall(2)]
    public partial class ResourceGroupTable : UDOManager
    {
        public ResourceGroupTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            #region  Create Table

            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            List<DocumentAuthorizationInfo> authorizationInfo = new List<DocumentAuthorizationInfo>();
            // One authorization entry is registered under the table name and tied to this object's
            // code. Its options are full, read-only or none.
            authorizationInfo.Add(new DocumentAuthorizationInfo(TableName, "Resource Groups", "DORBEFEN_PSET", BoUPTOptions.bou_FullReadNone, 4, new string[] { ObjectCode }));
            IUDOTable udoTable = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            // Find is enabled here, unlike the lines tables, and uses the columns built in
            // CreateFindColumnsCollection.
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_ARGR";
            // The entry above is nested under a parent authorization group that offers the same
            // full, read-only or none options.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfo);
            #endregion

            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        #region  Create Table Fields

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fieldsInfo = new List<IUDOField>();

            IUDOField field1 = new UDOTableField();
            field1.SetName("RscGrpCode");
            field1.SetDescription("Resource Group Code");
            field1.SetType(BoFieldTypes.db_Alpha);
            field1.SetEditSize(20);
            fieldsInfo.Add(field1);

            IUDOField field2 = new UDOTableField();
            field2.SetName("RscGrpName");
            field2.SetDescription("Resource Group Name");
            field2.SetType(BoFieldTypes.db_Alpha);
            field2.SetEditSize(100);
            fieldsInfo.Add(field2);

            return fieldsInfo;
        }

        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn column1 = new UDOFindColumn();
            // Code is the system key column. The other aliases carry the U_ prefix that SAP
            // Business One puts on user field names, so they must stay in step with the names set
            // in CreateFieldsForHeaderTable.
            column1.SetColumnAlias("Code");
            column1.SetColumnDescription("Code");
            findColumns.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("U_RscGrpCode");
            column2.SetColumnDescription("Resource Group Code");
            findColumns.Add(column2);

            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_RscGrpName");
            column3.SetColumnDescription("Resource Group Name");
            findColumns.Add(column3);

            return findColumns;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            // The unique index covers RscGrpCode alone. Two rows with different Code values but
            // the same RscGrpCode, say "G1", cannot both be saved.
            UDOTableKey key = new UDOTableKey("Index", TableName, new string[] {
            "RscGrpCode"});
            key.Unique = BoYesNoEnum.tYES;
            keysCollection.Add(key);

            return keysCollection;
        }

        #endregion Create Table Fields
    }
}
