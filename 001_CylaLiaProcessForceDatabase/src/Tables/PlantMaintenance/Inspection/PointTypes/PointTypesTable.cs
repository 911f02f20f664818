/*
 * Defines the inspection point types master-data object, stored as a header-only table with a
 * 250-character description and a 100-character class code per record. CreateUDOTable builds its
 * permission entry and passes the fields from GetHeaderColumns, the search columns from
 * GetFindColumns and an empty key list to the UDOTable constructor. It then enables change
 * logging, finding and deleting and disables the other listed services. The fields and search
 * layout match MethodsTable one for one.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.PointTypes
{
    [TableInstall()]
    public partial class PointTypesTable : UDOManager
    {
        public PointTypesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // Hangs this object's permission under the "DORBEFEN_PMSET" node with full/read/none
            // options, limited to this ObjectCode.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));
            // The table type is bott_MasterData, so records are addressed by Code. The
            // authorization block reuses the Process Force root with full/read/none options.
            IUDOTable result = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_MasterData, GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                ArchiveTableName = ArchiveTableName,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos)
            };
            return result;
        }

        /// <summary>
        /// Empty because point types have no child line tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> uDOFieldsCollection = new List<IUDOField>();
            UDOTableField UDOTableField = new UDOTableField();
            UDOTableField.SetName("Description");
            UDOTableField.SetDescription("Description");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(250);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            // Renaming this field also means changing the U_ClassCode find alias, which is this
            // name with the U_ prefix added.
            UDOTableField.SetName("ClassCode");
            UDOTableField.SetDescription("Class Code");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(100);
            uDOFieldsCollection.Add(UDOTableField);

            return uDOFieldsCollection;
        }
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> uDOTableColumnsCollection = new List<IUDOFindColumn>();
            UDOFindColumn UDOTableColumnCode = new UDOFindColumn();
            UDOTableColumnCode.SetColumnAlias("Code");
            UDOTableColumnCode.SetColumnDescription("Code");
            uDOTableColumnsCollection.Add(UDOTableColumnCode);
            UDOFindColumn UDOTableColumnName = new UDOFindColumn();
            UDOTableColumnName.SetColumnAlias("U_Description");
            UDOTableColumnName.SetColumnDescription("Description");
            uDOTableColumnsCollection.Add(UDOTableColumnName);
            UDOFindColumn UDOTableColumnClass = new UDOFindColumn();
            // Only Code, description and class code are searchable, which covers every header
            // field.
            UDOTableColumnClass.SetColumnAlias("U_ClassCode");
            UDOTableColumnClass.SetColumnDescription("Class Code");
            uDOTableColumnsCollection.Add(UDOTableColumnClass);
            return uDOTableColumnsCollection;
        }
        private List<IUDOTableKey> GetHeaderKeys()
        {
            // The key list is empty, so no unique index is added beyond Code.
            return new List<IUDOTableKey>();
        }
    }
}
