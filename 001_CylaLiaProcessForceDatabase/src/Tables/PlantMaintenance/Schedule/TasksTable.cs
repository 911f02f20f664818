/*
 * Defines the schema of a SAP Business One user-defined lines table (bott_MasterDataLines) with
 * five task columns: code, name, trade, estimated duration and people required. CreateUDOTable
 * builds the columns and an empty key list, passes them with the class's TableName and
 * TableDescription to a new UDOTable, and sets the registered name, code and capability flags in
 * the same way as the other schedule lines table.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    [TableInstall(2)]
    public partial class TasksTable : UDOManager
    {
        public TasksTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldsForTable = CreateFieldsForTable();
            // Only CanLog and CanDelete are switched on; the other capability flags are tNO.
            IUDOTable uDOTable = new UDOTable(fieldsForTable, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            uDOTable.RegisteredUDOName = TableName;
            uDOTable.RegisteredUDOCode = ObjectCode;
            uDOTable.CanLog = BoYesNoEnum.tYES;
            uDOTable.CanFind = BoYesNoEnum.tNO;
            uDOTable.CanArchive = BoYesNoEnum.tNO;
            uDOTable.CanCancel = BoYesNoEnum.tNO;
            uDOTable.CanDelete = BoYesNoEnum.tYES;
            uDOTable.CanClose = BoYesNoEnum.tNO;
            uDOTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            uDOTable.CanYearTransfer = BoYesNoEnum.tNO;
            uDOTable.ArchiveTableName = "DORBEFEN_APMS2";
            return uDOTable;
        }

        /// <summary>
        /// A lines table with nothing nested beneath it, so no child tables are set.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> list = new List<IUDOField>();
            list.Add(new UDOTableField
            {
                Name = "TaskCode",
                Description = "Task Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            list.Add(new UDOTableField
            {
                Name = "TaskName",
                Description = "Task Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 250
            });
            list.Add(new UDOTableField
            {
                Name = "Trade",
                Description = "Trade",
                Type = BoFieldTypes.db_Alpha,
                EditSize = 100
            });
            // Both numeric fields set SubType st_None explicitly and use EditSize 11, so they hold
            // plain whole numbers.
            list.Add(new UDOTableField
            {
                Name = "EstimatedDuration",
                Description = "Estimated Duration",
                Type = BoFieldTypes.db_Numeric,
                SubType = BoFldSubTypes.st_None,
                EditSize = 11
            });
            list.Add(new UDOTableField
            {
                Name = "PeopleRequired",
                Description = "PeopleRequired",
                Type = BoFieldTypes.db_Numeric,
                SubType = BoFldSubTypes.st_None,
                EditSize = 11
            });
            return list;
        }

        /// <summary>
        /// Empty key list: no key entries are defined for this table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
