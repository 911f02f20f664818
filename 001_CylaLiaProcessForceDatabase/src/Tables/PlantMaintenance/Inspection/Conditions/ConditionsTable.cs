/*
 * Defines the install-time layout of a master-data user-defined object holding inspection
 * conditions, registered with the same options and authorization parent as the aspects table.
 * CreateUDOTable combines a short header field list, matching find columns and an empty key list
 * into one UDOTable. There are no child tables.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Conditions
{
    [TableInstall]
    public partial class ConditionsTable : UDOManager
    {
        public ConditionsTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Registers one authorization entry at level 2 under the shared DORBEFEN_PMSET node for
        /// this object's code.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var authorizations = new List<DocumentAuthorizationInfo>();
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET",
                BoUPTOptions.bou_FullReadNone, 2, new[] {ObjectCode}));


            // Master-data object keyed by Code. Logging, find and delete are on; archive, cancel,
            // close, default form and year transfer are off.
            var tbl = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription,
                BoUTBTableType.bott_MasterData, GetHeaderKeys())
            {
                RegisteredUDOCode = ObjectCode,
                RegisteredUDOName = TableName,
                ArchiveTableName = ArchiveTableName,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                    BoUPTOptions.bou_FullReadNone, authorizations),
            };

            // Return the UDO table
            return tbl;
        }

        /// <summary>
        /// Left empty, so conditions carry header fields only.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Only two user fields: a 250-character description and a 100-character class code,
        /// neither with a default or valid-value list.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();

            var col0 = new UDOTableField();
            col0.SetName("Description");
            col0.SetDescription("Description");
            col0.SetType(BoFieldTypes.db_Alpha);
            col0.SetEditSize(250);
            columns.Add(col0);

            var col5 = new UDOTableField();
            col5.SetName("ClassCode");
            col5.SetDescription("Class Code");
            col5.SetType(BoFieldTypes.db_Alpha);
            col5.SetEditSize(100);
            columns.Add(col5);
            return columns;
        }

        /// <summary>
        /// Search dialog shows the built-in Code plus both user fields, which are addressed with
        /// the U_ prefix.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();


            var col0 = new UDOFindColumn();
            col0.SetColumnAlias("Code");
            col0.SetColumnDescription("Code");
            columns.Add(col0);

            var col1 = new UDOFindColumn();
            col1.SetColumnAlias("U_Description");
            col1.SetColumnDescription("Description");
            columns.Add(col1);

            var col2 = new UDOFindColumn();
            col2.SetColumnAlias("U_ClassCode");
            col2.SetColumnDescription("Class Code");
            columns.Add(col2);


            return columns;
        }

        /// <summary>
        /// Empty list, so uniqueness rests solely on the Code key.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            var listKeys = new List<IUDOTableKey>();

            return listKeys;
        }
    }
}
