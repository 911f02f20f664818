/*
 * Defines a master data object for plant maintenance closing codes, each with a name and a
 * one-letter type. CreateUDOTable builds the table from GetHeaderColumns, GetFindColumns and the
 * empty GetHeaderKeys, then attaches one permission entry under the "CT_ProcessForce" parent node.
 * The table name, description, object code and archive table name all come from the UDOManager
 * base.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.ClosingCode
{
    [TableInstall]
    public partial class ClosingCodeTable : UDOManager
    {
        public ClosingCodeTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Holds exactly one permission entry, labelled with this table's name and description
            // and covering its object code, which is passed in as a one-element array.
            var authorizations = new List<DocumentAuthorizationInfo>();
            // Uses the same "DORBEFEN_PMSET" permission node as the meter type table, so both share
            // one maintenance settings authorization.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription,
                "DORBEFEN_PMSET",
                BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));
            // Find is on here, so lookups show the three columns from GetFindColumns. Deletion and
            // logging are allowed, and archive, cancel, close, default form and year transfer are
            // not.
            var table = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName,
                TableDescription,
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
                    BoUPTOptions.bou_FullReadNone,
                    authorizations),
            };

            return table;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// ClosingCodeName takes up to 200 characters. Type stores one letter, and edit size 1 fits
        /// the codes A, C, F and P. A new record gets A, an action code, unless another value is
        /// chosen.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();
            var tcolumn1 = new UDOTableField();
            tcolumn1.SetName("ClosingCodeName");
            tcolumn1.SetDescription("Closing Code Name");
            tcolumn1.SetType(BoFieldTypes.db_Alpha);
            tcolumn1.SetEditSize(200);
            columns.Add(tcolumn1);
            var tcolumn2 = new UDOTableField();
            tcolumn2.SetName("Type");
            tcolumn2.SetDescription("Type");
            tcolumn2.SetType(BoFieldTypes.db_Alpha);
            tcolumn2.ValidValuesMD.Add("A", "Action Code");
            tcolumn2.ValidValuesMD.Add("C", "Cause Code");
            tcolumn2.ValidValuesMD.Add("F", "Failure Code");
            tcolumn2.ValidValuesMD.Add("P", "Problem");
            tcolumn2.SetEditSize(1);
            tcolumn2.DefaultValue = "A";
            columns.Add(tcolumn2);
            return columns;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            // Find aliases name database columns. Code is the table's own key column, and each
            // user field is addressed with the "U_" prefix that SAP Business One adds to the name
            // given in SetName. Renaming a field in GetHeaderColumns therefore means changing its
            // alias here too.
            var columns = new List<IUDOFindColumn>();
            var tcolumn1 = new UDOFindColumn();
            tcolumn1.SetColumnAlias("Code");
            tcolumn1.SetColumnDescription(TableDescription);
            columns.Add(tcolumn1);
            var tcolumn2 = new UDOFindColumn();
            tcolumn2.SetColumnAlias("U_ClosingCodeName");
            tcolumn2.SetColumnDescription("Description");
            columns.Add(tcolumn2);
            var tcolumn3 = new UDOFindColumn();
            tcolumn3.SetColumnAlias("U_Type");
            tcolumn3.SetColumnDescription("Type");
            columns.Add(tcolumn3);
            return columns;
        }

        private List<IUDOTableKey> GetHeaderKeys()
        {
            // The empty key list means this definition puts no unique key on ClosingCodeName or
            // Type.
            return new List<IUDOTableKey>();
        }
    }
}
