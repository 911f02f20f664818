/*
 * Declares the route tasks table, another master-data-lines user table with a registered UDO,
 * built the same way as the other route tables. UDOManager hooks return a UDOTable made from a
 * field list and an empty key list, with logging and deletion as the only enabled services. Its
 * six fields hold a line number, task code and name, trade, estimated duration and PeopleRequired.
 */
namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Schedule
{
    using System.Collections.Generic;
    using CylaLia.Core.Connection;
    using CylaLia.Core.DI.Setup.Attributes;
    using CylaLia.Core.DI.Setup.UDO.Model;
    using SAPbobsCOM;

    [TableInstall(2)]
    public partial class RouteTasksTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to the base; nothing is stored here.
        /// </summary>
        public RouteTasksTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = this.CreateFieldsForTable();
            // The field list is built first because UDOTable takes it as a constructor argument
            // together with the name, description, table type and keys.
            var table = new UDOTable(
                fields,
                this.TableName,
                this.TableDescription,
                BoUTBTableType.bott_MasterDataLines,
                this.CreateKeysCollection());
            table.RegisteredUDOName = this.TableName;
            table.RegisteredUDOCode = this.ObjectCode;
            table.CanLog = BoYesNoEnum.tYES;
            table.CanFind = BoYesNoEnum.tNO;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            // A fixed archive table name distinct from those of the materials, templates and tools
            // tables.
            table.ArchiveTableName = "DORBEFEN_APMS5";

            return table;
        }

        /// <summary>
        /// Empty, so no child tables are attached to the tasks table.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Creates six fields. TemplateLineNo is the only numeric one left without an explicit edit
        /// size.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            var templateLineNo = new UDOTableField();
            templateLineNo.SetName("TemplateLineNo");
            templateLineNo.SetDescription("Template Line No.");
            templateLineNo.SetType(BoFieldTypes.db_Numeric);
            fields.Add(templateLineNo);

            var taskCode = new UDOTableField();
            taskCode.SetName("TaskCode");
            taskCode.SetDescription("Task Code");
            taskCode.SetType(BoFieldTypes.db_Alpha);
            taskCode.SetEditSize(100);
            fields.Add(taskCode);

            var taskName = new UDOTableField();
            taskName.SetName("TaskName");
            taskName.SetDescription("Task Name");
            taskName.SetType(BoFieldTypes.db_Alpha);
            taskName.SetEditSize(250);
            fields.Add(taskName);

            var trade = new UDOTableField();
            trade.SetName("Trade");
            trade.SetDescription("Trade");
            trade.SetType(BoFieldTypes.db_Alpha);
            trade.SetEditSize(100);
            fields.Add(trade);

            // EstimatedDuration and PeopleRequired are numeric fields with no sub-type and an edit
            // size of 11. The templates table uses the same size for Duration and HoursPerDay.
            var estimatedDuration = new UDOTableField();
            estimatedDuration.SetName("EstimatedDuration");
            estimatedDuration.SetDescription("Estimated Duration");
            estimatedDuration.SetType(BoFieldTypes.db_Numeric);
            estimatedDuration.SetSubType(BoFldSubTypes.st_None);
            estimatedDuration.SetEditSize(11);
            fields.Add(estimatedDuration);

            var peopleRequired = new UDOTableField();
            peopleRequired.SetName("PeopleRequired");
            peopleRequired.SetDescription("PeopleRequired");
            peopleRequired.SetType(BoFieldTypes.db_Numeric);
            peopleRequired.SetSubType(BoFldSubTypes.st_None);
            peopleRequired.SetEditSize(11);
            fields.Add(peopleRequired);

            return fields;
        }

        /// <summary>
        /// Returns an empty list; the tasks table has no user keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            var keys = new List<IUDOTableKey>();

            return keys;
        }
    }
}
