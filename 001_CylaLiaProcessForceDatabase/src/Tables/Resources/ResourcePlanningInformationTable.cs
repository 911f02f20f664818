/*
 * Defines a master-data lines table in which each row links a planning-information entry to a
 * table and a field. A row can also carry a SQL variable and an optional SQL query. CreateUDOTable
 * gathers the six fields from CreateFieldsForTable and builds the UDOTable without find columns or
 * keys, then sets its capability flags. The table has no child tables.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Resources
{
    [TableInstall(installLevel: 2)]
    public partial class ResourcePlanningInformationTable : UDOManager
    {
        public ResourcePlanningInformationTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var UDOFields = this.CreateFieldsForTable();

            var udoTable = new UDOTable(UDOFields, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines);
            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            // The archive table name comes from the inherited ArchiveTableName rather than a
            // literal string.
            udoTable.ArchiveTableName = ArchiveTableName;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            // Unlike the other tables here, this one also has archive and close turned off,
            // leaving only logging and delete enabled.
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            
            return udoTable;
        }

        protected override void SetChildTables()
        {
            
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            var UDOFields = new List<IUDOField>();
            var PlanningInfo = new UDOTableField();
            PlanningInfo.SetName("PlanningInfo");
            PlanningInfo.SetDescription("Planning Information");
            PlanningInfo.SetType(BoFieldTypes.db_Alpha);
            // The alpha fields are capped at 64, 32 and 20 characters for PlanningInfo, Table and
            // Field in turn.
            PlanningInfo.SetEditSize(64);
            UDOFields.Add(PlanningInfo);

            var Table = new UDOTableField();
            Table.SetName("Table");
            Table.SetDescription("Table");
            Table.SetType(BoFieldTypes.db_Alpha);
            Table.SetEditSize(32);
            UDOFields.Add(Table);

            var Field = new UDOTableField();
            Field.SetName("Field");
            Field.SetDescription("Field");
            Field.SetType(BoFieldTypes.db_Alpha);
            Field.SetEditSize(20);
            UDOFields.Add(Field);

            var SqlVariable = new UDOTableField();
            SqlVariable.SetName("SqlVariable");
            SqlVariable.SetDescription("SQL Variable");
            SqlVariable.SetType(BoFieldTypes.db_Memo);
            UDOFields.Add(SqlVariable);
            
            // A one-character alpha flag with no default value, so a new row leaves it empty until
            // it is set.
            var IsSqlQueryEnabled = new UDOTableField();
            IsSqlQueryEnabled.SetName("IsSqlQueryEnabled");
            IsSqlQueryEnabled.SetDescription("Is SQL Query Enabled?");
            IsSqlQueryEnabled.SetType(BoFieldTypes.db_Alpha);
            IsSqlQueryEnabled.SetEditSize(1);
            UDOFields.Add(IsSqlQueryEnabled);

            // The query text is a memo field, so its length is not bounded by an edit size.
            var SqlQuery = new UDOTableField();
            SqlQuery.SetName("SqlQuery");
            SqlQuery.SetDescription("SQL Query");
            SqlQuery.SetType(BoFieldTypes.db_Memo);
            UDOFields.Add(SqlQuery);
            
            return UDOFields;
        }
    }
}
