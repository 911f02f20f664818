/*
 * Defines the metadata for a user-defined lines table of route tasks, one per row: a sequence
 * number, a template line number, a task code and name, a trade, an estimated duration and the
 * number of people required. CreateUDOTable gets the fields from CreateFieldsForTable and an empty
 * key list from CreateKeysCollection. It builds the UDOTable from those and the class's table
 * name, description and object code, then sets the same capability flags as the other two route
 * tables. None of the seven fields declares valid values or a default.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using System.Collections.Generic;


namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate
{
    [TableInstall(2)]
    public partial class RouteTasksTable : UDOManager
    {
        public RouteTasksTable(IUIDIConnection connection) : base(connection)
        {
        }

        #region "Create Table will create table with metadata"

        /// <summary>
        /// The fields and keys are built first, as the UDOTable constructor requires. The flags are
        /// then set on the object that is returned.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            List<IUDOField> fieldList = CreateFieldsForTable();

            IUDOTable udoTable = new UDOTable(fieldList, TableName, TableDescription, SAPbobsCOM.BoUTBTableType.bott_MasterDataLines, CreateKeysCollection());
            udoTable.RegisteredUDOName = TableName;
            udoTable.RegisteredUDOCode = ObjectCode;
            // Logging and deletion are on, and every other capability set below is off.
            udoTable.CanLog = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanFind = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanArchive = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCancel = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanDelete = SAPbobsCOM.BoYesNoEnum.tYES;
            udoTable.CanClose = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO;
            // This fixed archive name is distinct from those of the checklist and materials
            // tables.
            udoTable.ArchiveTableName = "DORBEFEN_AMOT7";
            return udoTable;
        }

        /// <summary>
        /// Left empty, so no child tables are registered.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a fresh list of seven fields, in the order they are added below.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            List<IUDOField> fieldList = new List<IUDOField>();

            // Sequence and TemplateLineNo are numeric with no subtype or size set, so they rely on
            // the UDOTableField defaults.
            UDOTableField fSequence = new UDOTableField();
            fSequence.SetName("Sequence");
            fSequence.SetDescription("Sequence");
            fSequence.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fieldList.Add(fSequence);

            UDOTableField fTemplateLineNo = new UDOTableField();
            fTemplateLineNo.SetName("TemplateLineNo");
            fTemplateLineNo.SetDescription("Template Line No.");
            fTemplateLineNo.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fieldList.Add(fTemplateLineNo);

            UDOTableField fTaskCode = new UDOTableField();
            fTaskCode.SetName("TaskCode");
            fTaskCode.SetDescription("Task Code");
            fTaskCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fTaskCode.SetEditSize(100);
            fieldList.Add(fTaskCode);

            UDOTableField fTaskName = new UDOTableField();
            fTaskName.SetName("TaskName");
            fTaskName.SetDescription("Task Name");
            fTaskName.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fTaskName.SetEditSize(250);
            fieldList.Add(fTaskName);

            UDOTableField fTrade = new UDOTableField();
            fTrade.SetName("Trade");
            fTrade.SetDescription("Trade");
            fTrade.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            fTrade.SetEditSize(100);
            fieldList.Add(fTrade);

            // EstimatedDuration and PeopleRequired both set subtype st_None and an edit size of 11
            // explicitly, unlike the two numeric fields above. No unit for the duration is
            // recorded in this metadata.
            UDOTableField fEstimatedDuration = new UDOTableField();
            fEstimatedDuration.SetName("EstimatedDuration");
            fEstimatedDuration.SetDescription("Estimated Duration");
            fEstimatedDuration.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fEstimatedDuration.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            fEstimatedDuration.SetEditSize(11);
            fieldList.Add(fEstimatedDuration);

            UDOTableField fPeopleRequired = new UDOTableField();
            fPeopleRequired.SetName("PeopleRequired");
            fPeopleRequired.SetDescription("PeopleRequired");
            fPeopleRequired.SetType(SAPbobsCOM.BoFieldTypes.db_Numeric);
            fPeopleRequired.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            fPeopleRequired.SetEditSize(11);
            fieldList.Add(fPeopleRequired);

            return fieldList;
        }

        /// <summary>
        /// Returns a new, empty list, so this table declares no keys.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
        #endregion
    }
}
