/*
 * Defines the inspection methods master-data object, a header-only table whose records carry a
 * 250-character description and a 100-character class code. CreateUDOTable combines a permission
 * entry, the two header fields, three search columns and an empty key list into one UDOTable.
 * Logging, finding and deleting are enabled, and archiving, cancelling, closing, default forms and
 * year transfer are disabled. SetChildTables adds nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Methods
{
    [TableInstall()]
    public partial class MethodsTable : UDOManager
    {
        public MethodsTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // Permission sits under the shared "DORBEFEN_PMSET" node, so a user's rights there cover
            // this object too.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));
            // The helpers below build the header fields, find columns and keys when this
            // initializer runs, so each call returns a fresh table definition.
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

        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderColumns()
        {
            List<IUDOField> uDOFieldsCollection = new List<IUDOField>();
            // Description allows 250 characters, which is wider than the 100-character code field.
            UDOTableField UDOTableField = new UDOTableField();
            UDOTableField.SetName("Description");
            UDOTableField.SetDescription("Description");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(250);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            // ClassCode is plain text without a valid-value list. The search column U_ClassCode
            // below depends on this field name, so the two must change together.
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
            // The find list is Code, the built-in key, followed by both header fields under their
            // U_-prefixed aliases.
            UDOTableColumnCode.SetColumnAlias("Code");
            UDOTableColumnCode.SetColumnDescription("Code");
            uDOTableColumnsCollection.Add(UDOTableColumnCode);
            UDOFindColumn UDOTableColumnName = new UDOFindColumn();
            UDOTableColumnName.SetColumnAlias("U_Description");
            UDOTableColumnName.SetColumnDescription("Description");
            uDOTableColumnsCollection.Add(UDOTableColumnName);
            UDOFindColumn UDOTableColumnClass = new UDOFindColumn();
            UDOTableColumnClass.SetColumnAlias("U_ClassCode");
            UDOTableColumnClass.SetColumnDescription("Class Code");
            uDOTableColumnsCollection.Add(UDOTableColumnClass);
            return uDOTableColumnsCollection;
        }
        private List<IUDOTableKey> GetHeaderKeys()
        {
            // No extra keys are defined, so Code is the only key.
            return new List<IUDOTableKey>();
        }
    }
}
