/*
 * Declares the schema of a document-lines user-defined object that lists the tasks of a
 * maintenance order. Each task has a sequence, a code, a name, a trade, an estimated duration, a
 * people count and a Done flag. CreateUDOTable combines the field list from CreateFieldsForTable
 * with the empty key list from CreateKeysCollection. It registers the result under TableName and
 * ObjectCode, using the same capability flags as the route lines table. No child tables are added.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.DI.Setup.Attributes;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class TasksTable:UDOManager
    {
        public TasksTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();           

            // Only logging and deletion are enabled; find, archive, cancel, close, default form
            // and year transfer are all off. RegisteredUDOName is the same as TableName.
            IUDOTable table = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tNO,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AMTR1",
            };

            return table;
        }

        protected override void SetChildTables()
        {
            
        }

        /// <summary>
        /// Builds a new list of seven fields on each call, in the order shown. The variable names
        /// branch, docdate and taxdate do not match the fields they define.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> ret = new List<IUDOField>();

            UDOTableField feldnumber = new UDOTableField()
            {
                Name = "Sequence",
                Description = "Sequence",
                Type = BoFieldTypes.db_Numeric,
                
            };
            ret.Add(feldnumber);

            UDOTableField numberinseries = new UDOTableField()
            {
                Name = "TaskCode",
                Description = "Task Code",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(numberinseries);

            UDOTableField indicator = new UDOTableField()
            {
                Name = "TaskName",
                Description = "Task Name",
                Type = BoFieldTypes.db_Alpha,
                EditSize=250,
            };
            ret.Add(indicator);

            UDOTableField branch = new UDOTableField()
            {
                Name = "Trade",
                Description = "Trade",
                Type = BoFieldTypes.db_Alpha,
                EditSize=100,
            };
            ret.Add(branch);


            // EstimatedDuration and PeopleRequired are numeric with EditSize 11 and an explicit
            // st_None subtype, so both hold whole numbers.
            UDOTableField docdate = new UDOTableField()
            {
                Name = "EstimatedDuration",
                Description = "Estimated Duration",
                Type = BoFieldTypes.db_Numeric,
                SubType = BoFldSubTypes.st_None,
                EditSize=11,
            };
            ret.Add(docdate);

            UDOTableField taxdate = new UDOTableField()
            {
                Name = "PeopleRequired",
                Description = "PeopleRequired",
                Type = BoFieldTypes.db_Numeric,
                SubType = BoFldSubTypes.st_None,
                EditSize=11,
            };
            ret.Add(taxdate);

            // Done is the only flag in this table: it allows "Y" or "N", is one character long,
            // and starts as "N".
            UDOTableField done = new UDOTableField()
            {
                Name = "Done",
                Description = "Done",
                Type = BoFieldTypes.db_Alpha,
                ValidValuesMD = { { "Y", "Yes" }, { "N", "No" } },
                EditSize=1,
                DefaultValue="N"
            };
            ret.Add(done);

            return ret;
        }
        /// <summary>
        /// Always returns a new empty list, so no user-defined keys are created for the tasks
        /// table.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection() 
        {
            List<IUDOTableKey> keysCollection = new List<IUDOTableKey>();

            
            return keysCollection;
        }

        

    }
}
