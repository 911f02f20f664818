/*
 * Defines the install-time layout of a master-data user-defined object that holds inspection
 * aspects. CreateUDOTable gathers the header fields from GetHeaderColumns, the search-dialog
 * columns from GetFindColumns and the key list from GetHeaderKeys, and passes them into one
 * UDOTable. It also attaches an authorization tree rooted at CT_ProcessForce. The class is marked
 * with TableInstall, and the table it describes has no child tables.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Inspection.Aspects
{
    [TableInstall]
    public partial class AspectsTable : UDOManager
    {
        public AspectsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The list holds a single entry at level 2, covering just this object's code with
            // full/read/none options.
            var authorizations = new List<DocumentAuthorizationInfo>();
            // Shares the DORBEFEN_PMSET parent with the conditions table, so both appear under one
            // permission node.
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET",
                BoUPTOptions.bou_FullReadNone, 2, new[] {ObjectCode}));


            // The object is master data, so rows are keyed by Code. Logging, find and delete are
            // enabled. Archive, cancel, close, year transfer and default form generation are
            // disabled.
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
        /// Left empty, so the object has no child (line) tables and every field lives on the
        /// header.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds the header user fields in the order they are added. The variable numbering does
        /// not follow that order, so add new fields by position in the list, not by suffix.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();

            // Free-text description of up to 250 characters.
            var col0 = new UDOTableField();
            col0.SetName("Description");
            col0.SetDescription("Description");
            col0.SetType(BoFieldTypes.db_Alpha);
            col0.SetEditSize(250);
            columns.Add(col0);

            // Two-character coded field whose edit size of 2 fits exactly LI or LD. New rows start
            // as LI unless another value is given.
            var col1 = new UDOTableField();
            col1.SetName("TimeDependency");
            col1.SetDescription("Time Dependency");
            col1.SetType(BoFieldTypes.db_Alpha);
            col1.ValidValuesMD.Add("LI", "Linearly Increasing");
            col1.ValidValuesMD.Add("LD", "Linearly Decreasing");
            col1.SetEditSize(2);
            col1.DefaultValue = "LI";
            columns.Add(col1);

            // Class code is plain text up to 100 characters with no valid-value list, so any
            // string of that length is accepted.
            var col5 = new UDOTableField();
            col5.SetName("ClassCode");
            col5.SetDescription("Class Code");
            col5.SetType(BoFieldTypes.db_Alpha);
            col5.SetEditSize(100);
            columns.Add(col5);

            // MeterUnit and MeterUnitName are separate 100-character text fields. Nothing here
            // keeps the name in step with the unit.
            var col2 = new UDOTableField();
            col2.SetName("MeterUnit");
            col2.SetDescription("Meter Unit");
            col2.SetType(BoFieldTypes.db_Alpha);
            col2.SetEditSize(100);
            columns.Add(col2);

            var col3 = new UDOTableField();
            col3.SetName("MeterUnitName");
            col3.SetDescription("Meter Unit Name");
            col3.SetType(BoFieldTypes.db_Alpha);
            col3.SetEditSize(100);
            columns.Add(col3);

            // One-character Y/N flag defaulting to N, so a new aspect starts out in service.
            var col6 = new UDOTableField();
            col6.SetName("OutOfService");
            col6.SetDescription("Out of Service");
            col6.SetType(BoFieldTypes.db_Alpha);
            col6.SetEditSize(1);
            col6.ValidValuesMD.Add("Y", "Yes");
            col6.ValidValuesMD.Add("N", "No");
            col6.DefaultValue = "N";
            columns.Add(col6);

            // Same Y/N pattern as OutOfService, also defaulting to N.
            var colR = new UDOTableField();
            colR.SetName("RandomResult");
            colR.SetDescription("Random Result");
            colR.SetType(BoFieldTypes.db_Alpha);
            colR.SetEditSize(1);
            colR.ValidValuesMD.Add("Y", "Yes");
            colR.ValidValuesMD.Add("N", "No");
            colR.DefaultValue = "N";
            columns.Add(colR);

            return columns;
        }

        /// <summary>
        /// Lists the columns offered in the find dialog. User fields are addressed with the U_
        /// prefix that SAP Business One adds to user-defined field names, while Code is the
        /// built-in key. OutOfService and RandomResult are listed ahead of the meter fields, unlike
        /// the header order.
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
            col2.SetColumnAlias("U_TimeDependency");
            col2.SetColumnDescription("Time Dependency");
            columns.Add(col2);

            var col3 = new UDOFindColumn();
            col3.SetColumnAlias("U_ClassCode");
            col3.SetColumnDescription("Class Code");
            columns.Add(col3);

            // The aliases must match the header field names with U_ prepended; a misspelled alias
            // points at no field.
            var col4 = new UDOFindColumn();
            col4.SetColumnAlias("U_OutOfService");
            col4.SetColumnDescription("Out of Service");
            columns.Add(col4);

            var col5 = new UDOFindColumn();
            col5.SetColumnAlias("U_RandomResult");
            col5.SetColumnDescription("Random Result");
            columns.Add(col5);

            var col6 = new UDOFindColumn();
            col6.SetColumnAlias("U_MeterUnit");
            col6.SetColumnDescription("Meter Unit");
            columns.Add(col6);

            var col7 = new UDOFindColumn();
            col7.SetColumnAlias("U_MeterUnitName");
            col7.SetColumnDescription("Meter Unit Name");
            columns.Add(col7);

            return columns;
        }

        /// <summary>
        /// Returns an empty list, so no extra indexes or unique keys are declared beyond the
        /// built-in Code key.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            var listKeys = new List<IUDOTableKey>();

            return listKeys;
        }
    }
}
