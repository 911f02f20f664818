/*
 * Defines the resource property object as a master data UDO. Its header holds a property code, a
 * name and remarks, and its only child is the words lines table ResourcesPropertyWordsTable.
 * CreateUDOTable gathers fields, find columns and a unique key from the private builders, then
 * sets the flags, the archive table and a permission entry. Unlike the resource accounting header,
 * it takes its table name and object code from the base properties TableName and ObjectCode rather
 * than from literals. The key builder uses the same TableName, so the index always points at the
 * table being defined.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.ResourcesProperty
{
    [TableInstall]
    public partial class PropertiesTable : UDOManager
    {
        public PropertiesTable(IUIDIConnection connection): base(connection) {}

        protected override IUDOTable CreateUDOTable()
        {
	        IUDOTable udoTable;

            List<DocumentAuthorizationInfo> docAuthInfo = new List<DocumentAuthorizationInfo>();
            // Permission for this object is placed under the "DORBEFEN_PSET" parent at position 4,
            // with the full/read/none choice offered to users.
            docAuthInfo.Add(new DocumentAuthorizationInfo(TableName, TableDescription,
                "DORBEFEN_PSET", BoUPTOptions.bou_FullReadNone, 4, ObjectCode));
            List<IUDOField> fields = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsCollection();
            // The key collection is built inline here and passed along with the fields and find
            // columns in a single constructor call.
            udoTable = new UDOTable(fields, findColumns, TableName, TableDescription, BoUTBTableType.bott_MasterData, CreateKeysCollection());

            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tYES;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The archive name is a literal even though the table name and code come from the base
            // class.
            udoTable.ArchiveTableName = "DORBEFEN_APRR";
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                docAuthInfo);

            return udoTable;
        }

        protected override void SetChildTables()
        {
            // This string has to equal the words table class name, and the compiler does not check
            // it.
            ChildTablesClasses.AddRange(new string[]
                {
                    "ResourcesPropertyWordsTable"
                });
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

	        IUDOField field = new UDOTableField();
            field.SetName("RscPrpCode");
	        field.SetDescription("Property Code");
	        field.SetType(BoFieldTypes.db_Alpha);
	        field.SetEditSize(20);
            fields.Add(field);

	        field = new UDOTableField();
            field.SetName("RscPrpName");
	        field.SetDescription("Property Name");
	        field.SetType(BoFieldTypes.db_Alpha);
	        field.SetEditSize(100);
            fields.Add(field);

	        // The memo field is given no edit size, unlike the two alphanumeric fields above it.
	        field = new UDOTableField();
            field.SetName("RscPrpRemarks");
	        field.SetDescription("Property Remarks");
	        field.SetType(BoFieldTypes.db_Memo);
            fields.Add(field);

            return fields;
        }

        /// <summary>
        /// Find aliases for user fields carry the U_ prefix that SAP Business One puts on user
        /// field columns, while SetName above takes the bare name. Renaming a field therefore means
        /// changing both places. Code has no prefix because it is a built-in column.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> findColumns = new List<IUDOFindColumn>();

            IUDOFindColumn findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("Code");
            findColumn.SetColumnDescription("Code");
            findColumns.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_RscPrpCode");
            findColumn.SetColumnDescription("Property Code");
            findColumns.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_RscPrpName");
            findColumn.SetColumnDescription("Property Name");
            findColumns.Add(findColumn);

            findColumn = new UDOFindColumn();
            findColumn.SetColumnAlias("U_RscPrpRemarks");
            findColumn.SetColumnDescription("Remarks");
            findColumns.Add(findColumn);

            return findColumns;
        }

        private List<IUDOTableKey> CreateKeysCollection()
        {
            List<IUDOTableKey> keys = new List<IUDOTableKey>();

            // The key is named "Index", covers RscPrpCode and is marked unique, so two property
            // records cannot share the same property code.
            keys.Add(new UDOTableKey("Index", TableName, "RscPrpCode") {Unique = BoYesNoEnum.tYES});
            return keys;
        }
    }
}
