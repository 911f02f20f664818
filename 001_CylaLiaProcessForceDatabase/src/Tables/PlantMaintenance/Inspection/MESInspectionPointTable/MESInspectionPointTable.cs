/*
 * Defines the inspection point master-data object, which records a point's description, class and
 * category codes, value data type, direction, and a server, database and table name.
 * CreateUDOTable collects the permission entry, header fields, find columns and an empty key list
 * into one UDOTable. It turns on logging, finding and deleting and leaves archive, cancel, close,
 * default form and year transfer off. There are no child tables, so all data sits in the header
 * row.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.MESInspectionPointTable
{
    [TableInstall()]
    public partial class MESInspectionPointTable : UDOManager
    {
        /// <summary>
        /// The connection goes straight to UDOManager, and this class keeps no state of its own.
        /// </summary>
        public MESInspectionPointTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            // Grouped under "DORBEFEN_PMSET" like the point types and methods.
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, 2, new string[] { ObjectCode }));
            // Unlike ClassesTable, this uses the constructor overload that also takes find
            // columns, to go with CanFind being set to tYES.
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
        /// Left empty because the object has no line tables.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> GetHeaderColumns()
        {
            // Each field is configured and added to the list before the variable is pointed at a
            // new instance, so every list entry is a separate object.
            List<IUDOField> uDOFieldsCollection = new List<IUDOField>();
            UDOTableField UDOTableField = new UDOTableField();
            UDOTableField.SetName("Description");
            UDOTableField.SetDescription("Description");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(250);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            // Class and Category are plain 100-character text fields with no valid-value list, so
            // nothing at this level ties them to the codes held in ClassesTable.
            UDOTableField.SetName("Class");
            UDOTableField.SetDescription("Class");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(100);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Category");
            UDOTableField.SetDescription("Category");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(100);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("DataType");
            UDOTableField.SetDescription("Data Type");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            // The three-letter codes CHR, INT and NUM are the only accepted values, and the edit
            // size of 3 exactly fits them; a longer code would need a larger size. New points
            // default to CHR.
            UDOTableField.ValidValuesMD.Add("CHR", "CHARACTER");
            UDOTableField.ValidValuesMD.Add("INT", "INTEGER");
            UDOTableField.ValidValuesMD.Add("NUM", "NUMERIC");
            UDOTableField.SetEditSize(3);
            UDOTableField.DefaultValue = "CHR";
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("DirectionType");
            UDOTableField.SetDescription("Direction Type");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(1);
            UDOTableField.ValidValuesMD.Add("I", "In");
            UDOTableField.ValidValuesMD.Add("O", "Out");
            UDOTableField.DefaultValue = "I";
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            // Server, Database and Table are three independent 100-character text fields, stored
            // as entered with no list of allowed values.
            UDOTableField.SetName("Server");
            UDOTableField.SetDescription("Server");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(100);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Database");
            UDOTableField.SetDescription("Database");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(100);
            uDOFieldsCollection.Add(UDOTableField);

            UDOTableField = new UDOTableField();
            UDOTableField.SetName("Table");
            UDOTableField.SetDescription("Table");
            UDOTableField.SetType(BoFieldTypes.db_Alpha);
            UDOTableField.SetEditSize(100);
            uDOFieldsCollection.Add(UDOTableField);

            return uDOFieldsCollection;
        }
        private List<IUDOFindColumn> GetFindColumns()
        {
            // The search list shows Code plus every header field except DirectionType, in the same
            // order as the fields are defined.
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
            UDOTableColumnClass.SetColumnAlias("U_Class");
            UDOTableColumnClass.SetColumnDescription("Class");
            uDOTableColumnsCollection.Add(UDOTableColumnClass);
            UDOFindColumn UDOTableColumnCategory = new UDOFindColumn();
            UDOTableColumnCategory.SetColumnAlias("U_Category");
            UDOTableColumnCategory.SetColumnDescription("Category");
            uDOTableColumnsCollection.Add(UDOTableColumnCategory);
            UDOFindColumn UDOTableColumnDataType = new UDOFindColumn();
            UDOTableColumnDataType.SetColumnAlias("U_DataType");
            UDOTableColumnDataType.SetColumnDescription("Data Type");
            uDOTableColumnsCollection.Add(UDOTableColumnDataType);
            UDOFindColumn UDOTableColumnDefaultUoM = new UDOFindColumn();
            // Some variable names in this method do not match the column they hold; the alias
            // string is what selects the column.
            UDOTableColumnDefaultUoM.SetColumnAlias("U_Server");
            UDOTableColumnDefaultUoM.SetColumnDescription("Server");
            uDOTableColumnsCollection.Add(UDOTableColumnDefaultUoM);
            UDOFindColumn UDOTableColumnCustomRecordCode = new UDOFindColumn();
            UDOTableColumnCustomRecordCode.SetColumnAlias("U_Database");
            UDOTableColumnCustomRecordCode.SetColumnDescription("Database");
            uDOTableColumnsCollection.Add(UDOTableColumnCustomRecordCode);
            UDOFindColumn UDOTableColumnTable = new UDOFindColumn();
            UDOTableColumnTable.SetColumnAlias("U_Table");
            UDOTableColumnTable.SetColumnDescription("Table");
            uDOTableColumnsCollection.Add(UDOTableColumnTable);
            return uDOTableColumnsCollection;
        }
        /// <summary>
        /// An empty key list means no extra index beyond the table's own Code key.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }
    }
}
