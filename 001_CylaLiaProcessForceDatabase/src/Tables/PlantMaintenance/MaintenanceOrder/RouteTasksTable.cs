/*
 * Defines the columns and registration settings of a document-lines user table for task rows. Each
 * row carries a maintenance order line number, a sequence, task code and name, a trade, an
 * estimated duration, a people count and a done flag. CreateUDOTable builds the columns with
 * CreateFieldsForTable and hands them, with an empty key list, to a bott_DocumentLines UDOTable.
 * It then sets the registration and capability flags on that instance, using TableName for both
 * the table and the registered object name.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class RouteTasksTable : UDOManager
    {
        /// <summary>
        /// Only forwards the connection to the UDOManager base constructor.
        /// </summary>
        public RouteTasksTable(Core.Connection.IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fields = CreateFieldsForTable();
            // The field list has to be built first because the UDOTable constructor takes it.
            // bott_DocumentLines makes the rows lines of a parent document.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription, BoUTBTableType.bott_DocumentLines,
                     CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Logging and deletion are the only capabilities switched on. Find, archive, cancel,
            // close, year transfer and default form generation are all off.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tNO;
            udoTable.CanArchive = BoYesNoEnum.tNO;

            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.ArchiveTableName = "DORBEFEN_AMTR9";

            return udoTable;
        }

        /// <summary>
        /// Empty override: no child tables hang below these task lines.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns the columns in the order they are added. Text columns carry an edit size as
        /// their maximum length; the numeric columns here are the line number, sequence, duration
        /// and people count.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            UDOTableField MainOrderLineNoField = new UDOTableField();
            MainOrderLineNoField.SetName("MainOrderLineNo");
            MainOrderLineNoField.SetDescription("Maintenance Order Line No.");
            MainOrderLineNoField.SetType(BoFieldTypes.db_Numeric);
            fields.Add(MainOrderLineNoField);


            // Sequence is a plain numeric column with no edit size. Nothing here enforces
            // uniqueness or ordering of its values.
            UDOTableField SequenceField = new UDOTableField();
            SequenceField.SetName("Sequence");
            SequenceField.SetDescription("Sequence");
            SequenceField.SetType(BoFieldTypes.db_Numeric);
            fields.Add(SequenceField);

            UDOTableField TaskCodeField = new UDOTableField();
            TaskCodeField.SetName("TaskCode");
            TaskCodeField.SetDescription("Task Code");
            TaskCodeField.SetType(BoFieldTypes.db_Alpha);
            TaskCodeField.SetEditSize(100);
            fields.Add(TaskCodeField);

            UDOTableField TaskNameField = new UDOTableField();
            TaskNameField.SetName("TaskName");
            TaskNameField.SetDescription("Task Name");
            TaskNameField.SetType(BoFieldTypes.db_Alpha);
            TaskNameField.SetEditSize(250);
            fields.Add(TaskNameField);

            UDOTableField TradeField = new UDOTableField();
            TradeField.SetName("Trade");
            TradeField.SetDescription("Trade");
            TradeField.SetType(BoFieldTypes.db_Alpha);
            TradeField.SetEditSize(100);
            fields.Add(TradeField);

            // EstimatedDuration and PeopleRequired set the subtype to st_None explicitly and give
            // an edit size of 11, unlike the line number and sequence columns.
            UDOTableField EstimatedDurationField = new UDOTableField();
            EstimatedDurationField.SetName("EstimatedDuration");
            EstimatedDurationField.SetDescription("Estimated Duration");
            EstimatedDurationField.SetType(BoFieldTypes.db_Numeric);
            EstimatedDurationField.SetSubType(BoFldSubTypes.st_None);
            EstimatedDurationField.SetEditSize(11);
            fields.Add(EstimatedDurationField);


            UDOTableField PeopleRequiredField = new UDOTableField();
            PeopleRequiredField.SetName("PeopleRequired");
            PeopleRequiredField.SetDescription("PeopleRequired");
            PeopleRequiredField.SetType(BoFieldTypes.db_Numeric);
            PeopleRequiredField.SetSubType(BoFldSubTypes.st_None);
            PeopleRequiredField.SetEditSize(11);
            fields.Add(PeopleRequiredField);

            // Y/N flag limited by its valid values. It defaults to N, so a new task line counts as
            // not done until Y is stored.
            UDOTableField DoneField = new UDOTableField();
            DoneField.SetName("Done");
            DoneField.SetDescription("Done");
            DoneField.SetType(BoFieldTypes.db_Alpha);
            DoneField.ValidValuesMD.Add("Y", "Yes");
            DoneField.ValidValuesMD.Add("N", "No");
            DoneField.SetEditSize(1);
            DoneField.DefaultValue = "N";
            fields.Add(DoneField);

            return fields;
        }


        /// <summary>
        /// Empty list: the table declares no user-defined keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
