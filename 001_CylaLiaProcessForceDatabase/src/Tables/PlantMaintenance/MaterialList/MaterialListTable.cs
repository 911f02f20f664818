/*
 * Defines the material list header, a master-data user-defined object with Description and Class
 * fields. Its item rows are stored in ItemsTable. CreateUDOTable joins the header fields, three
 * find columns and an empty key list into a UDOTable. It also attaches an authorization tree
 * rooted at CT_ProcessForce that holds this object's entry. SetChildTables links the ItemsTable
 * class by name so the lines table is handled together with this header.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaterialList
{
    [TableInstall]
    public partial class MaterialListTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to UDOManager.
        /// </summary>
        public MaterialListTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Unlike the lines tables, this one turns find on and supplies find columns to go with it.
        /// It also takes its archive table name from the ArchiveTableName member instead of a
        /// literal. The authorization list is built first because the UDOTable initializer needs it
        /// to construct AuthorizationUDO.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Define authorizations
            var authorizations = new List<DocumentAuthorizationInfo>();
            // Hangs this object's permission under DORBEFEN_PMAINT with the full-or-none option and
            // the value 2. It lists only this object's code, so the lines get no permission entry
            // of their own.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription,
                "DORBEFEN_PMAINT", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));

            // Maintenance - master data
            IUDOTable udoTable = new UDOTable(GetHeaderColumns(), GetFindColumns(),
                TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterData, 
                GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tYES,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tYES,
                CanClose = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", SAPbobsCOM.BoUPTOptions.bou_FullReadNone, authorizations)
            };

            return udoTable;
        }

        protected override void SetChildTables()
        {
            // The entry is the class name as a string, so it has to stay equal to the ItemsTable
            // class name. Renaming that class without changing this string breaks the link.
            this.ChildTablesClasses.AddRange(new[] { "ItemsTable" });
        }

        /// <summary>
        /// Returns the two header fields in display order. Description is 250 characters long and
        /// Class is 100.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var udoFields = new List<IUDOField>();

            // Description
            var field_Description = new UDOTableField();
            field_Description.SetName("Description");
            field_Description.SetDescription("Description");
            field_Description.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_Description.SetEditSize(250);
            udoFields.Add(field_Description);

            // Class
            var field_Class = new UDOTableField();
            field_Class.SetName("Class");
            field_Class.SetDescription("Class");
            field_Class.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_Class.SetEditSize(100);
            udoFields.Add(field_Class);

            return udoFields;
        }

        /// <summary>
        /// The find columns list Code and then the two header fields. Each user field is named with
        /// the U_ prefix that SAP Business One adds to fields defined in GetHeaderColumns, for
        /// example Description becomes U_Description.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var findColumns = new List<IUDOFindColumn>();

            // Code is the system key column of a master-data table, so it has no matching entry in
            // GetHeaderColumns.
            var col_Code = new UDOFindColumn();
            col_Code.SetColumnAlias("Code");
            col_Code.SetColumnDescription("Code");
            findColumns.Add(col_Code);

            var col_Description = new UDOFindColumn();
            col_Description.SetColumnAlias("U_Description");
            col_Description.SetColumnDescription("Description");
            findColumns.Add(col_Description);

            var col_Class = new UDOFindColumn();
            col_Class.SetColumnAlias("U_Class");
            col_Class.SetColumnDescription("Class");
            findColumns.Add(col_Class);

            return findColumns;
        }

        /// <summary>
        /// Returns an empty list, so apart from Code no unique key is defined on the header.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            return new List<IUDOTableKey>();
        }
    }
}
