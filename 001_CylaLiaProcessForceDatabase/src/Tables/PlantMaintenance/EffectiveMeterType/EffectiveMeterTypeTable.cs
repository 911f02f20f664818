/*
 * Defines a master data object for effective meter types. Each record has a type name, an entry
 * type that marks values as readings or differences, and a meter unit code with its name.
 * CreateUDOTable combines the header columns, five find columns and an empty key list with one
 * permission entry under the "CT_ProcessForce" parent node. The table name, description and object
 * code come from the UDOManager base.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.EffectiveMeterType
{
    [TableInstall]
    public partial class EffectiveMeterTypeTable : UDOManager
    {
        public EffectiveMeterTypeTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Registers the permission under the "DORBEFEN_PMSET" node so the same node groups this
            // table with other plant maintenance settings; access defaults to full, read or none.
            var authorizations = new List<DocumentAuthorizationInfo>();
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription,
                "DORBEFEN_PMSET",
                BoUPTOptions.bou_FullReadNone, 2, new[] { ObjectCode }));
            // Find is enabled and uses all five columns from GetFindColumns. Deletion and logging
            // are allowed, while archive, cancel, close, default form and year transfer are not.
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
        /// EntryType holds R for a reading or D for a difference, and it is one character wide to
        /// fit those codes. A new record defaults to D. TypeName takes up to 200 characters, and
        /// MeterUnit and MeterUnitName take up to 100 each.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();
            var tcolumn1 = new UDOTableField();
            tcolumn1.SetName("TypeName");
            tcolumn1.SetDescription("Type Name");
            tcolumn1.SetType(BoFieldTypes.db_Alpha);
            tcolumn1.SetEditSize(200);
            columns.Add(tcolumn1);
            var tcolumn2 = new UDOTableField();
            tcolumn2.SetName("EntryType");
            tcolumn2.SetDescription("Entry Type");
            tcolumn2.SetType(BoFieldTypes.db_Alpha);
            tcolumn2.ValidValuesMD.Add("R", "Reading");
            tcolumn2.ValidValuesMD.Add("D", "Difference");
            tcolumn2.SetEditSize(1);
            tcolumn2.DefaultValue = "D";
            columns.Add(tcolumn2);
            var tcolumn3 = new UDOTableField();
            tcolumn3.SetName("MeterUnit");
            tcolumn3.SetDescription("Meter Unit");
            tcolumn3.SetType(BoFieldTypes.db_Alpha);
            tcolumn3.SetEditSize(100);
            columns.Add(tcolumn3);
            var tcolumn4 = new UDOTableField();
            tcolumn4.SetName("MeterUnitName");
            tcolumn4.SetDescription("Meter Unit Name");
            tcolumn4.SetType(BoFieldTypes.db_Alpha);
            tcolumn4.SetEditSize(100);
            columns.Add(tcolumn4);
            return columns;
        }

        private List<IUDOFindColumn> GetFindColumns()
        {
            // Every header column can be searched. Code appears labelled "EM Type", and each user
            // field appears under its "U_" database name. Each alias must stay in step with the
            // matching SetName in GetHeaderColumns.
            var columns = new List<IUDOFindColumn>();
            var tcolumn1 = new UDOFindColumn();
            tcolumn1.SetColumnAlias("Code");
            tcolumn1.SetColumnDescription("EM Type");
            columns.Add(tcolumn1);
            var tcolumn2 = new UDOFindColumn();
            tcolumn2.SetColumnAlias("U_TypeName");
            tcolumn2.SetColumnDescription("Type Name");
            columns.Add(tcolumn2);
            var tcolumn3 = new UDOFindColumn();
            tcolumn3.SetColumnAlias("U_EntryType");
            // This column searches EntryType.
            tcolumn3.SetColumnDescription("Entry Type");
            columns.Add(tcolumn3);
            var tcolumn4 = new UDOFindColumn();
            tcolumn4.SetColumnAlias("U_MeterUnit");
            tcolumn4.SetColumnDescription("Meter Unit");
            columns.Add(tcolumn4);
            var tcolumn5 = new UDOFindColumn();
            tcolumn5.SetColumnAlias("U_MeterUnitName");
            tcolumn5.SetColumnDescription("Meter Unit Name");
            columns.Add(tcolumn5);
            return columns;
        }

        private List<IUDOTableKey> GetHeaderKeys()
        {
            // The empty key list means this definition enforces no uniqueness on TypeName or the
            // meter unit fields.
            return new List<IUDOTableKey>();
        }
    }
}
