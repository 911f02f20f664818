/*
 * Defines a user-defined lines table of activity rows for the SAP Business One setup layer and
 * registers it with the base UDOManager. CreateUDOTable asks CreateFieldsForTable for seven
 * alphanumeric columns, adds an empty key list from CreateKeysCollection and wraps them in a
 * UDOTable of the document-lines type. The table name, description and object code come from
 * outside this class. It is marked for install with the argument 2 and declares no child tables.
 */
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrder
{
    [TableInstall(2)]
    public partial class ActivitiesTable : UDOManager
    {
        /// <summary>
        /// Only hands the connection to UDOManager and keeps no state of its own.
        /// </summary>
        public ActivitiesTable(IUIDIConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// Builds the fields before the UDOTable so the finished list goes into the constructor.
        /// The flags allow logging and deletion only; find is off, so no find columns are passed.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForTable();

            // The registered name reuses TableName, and the archive table is the fixed literal
            // given here rather than a derived name.
            IUDOTable udoTable = new UDOTable(fields, TableName, TableDescription,
                SAPbobsCOM.BoUTBTableType.bott_DocumentLines, CreateKeysCollection())
            {
                RegisteredUDOName = TableName,
                RegisteredUDOCode = ObjectCode,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tNO,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCancel = SAPbobsCOM.BoYesNoEnum.tNO,
                CanDelete = SAPbobsCOM.BoYesNoEnum.tYES,
                CanClose = SAPbobsCOM.BoYesNoEnum.tNO,
                CanCreateDefaultForm = SAPbobsCOM.BoYesNoEnum.tNO,
                CanYearTransfer = SAPbobsCOM.BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_AMTR6"
            };

            return udoTable;
        }

        /// <summary>
        /// Left empty because this lines table has no child tables of its own.
        /// </summary>
        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Returns a new list on each call, in the order the fields are added. Each alphanumeric
        /// field gets a fixed edit size, for example ActivityId holds up to 32 characters and
        /// CardCode up to 100.
        /// </summary>
        private List<IUDOField> CreateFieldsForTable()
        {
            var fields = new List<IUDOField>();

            // ActivityId
            var field_ActivityId = new UDOTableField();
            field_ActivityId.SetName("ActivityId");
            field_ActivityId.SetDescription("Activity ID");
            field_ActivityId.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_ActivityId.SetEditSize(32);
            fields.Add(field_ActivityId);

            // CardCode - Business Partner
            var field_CardCode = new UDOTableField();
            field_CardCode.SetName("CardCode");
            field_CardCode.SetDescription("Business Partner Code");
            field_CardCode.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_CardCode.SetEditSize(100);
            fields.Add(field_CardCode);

            // ActionType
            var field_ActionType = new UDOTableField();
            field_ActionType.SetName("ActionType");
            field_ActionType.SetDescription("Action Type");
            field_ActionType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_ActionType.SetEditSize(50);
            fields.Add(field_ActionType);

            // ContactType
            var field_ContactType = new UDOTableField();
            field_ContactType.SetName("ContactType");
            field_ContactType.SetDescription("Contact Type");
            field_ContactType.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_ContactType.SetEditSize(50);
            fields.Add(field_ContactType);

            // ContactSubject
            var field_ContactSubject = new UDOTableField();
            field_ContactSubject.SetName("ContactSubject");
            field_ContactSubject.SetDescription("Contact Subject");
            field_ContactSubject.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_ContactSubject.SetEditSize(50);
            fields.Add(field_ContactSubject);

            // Priority
            var field_Priority = new UDOTableField();
            field_Priority.SetName("Priority");
            field_Priority.SetDescription("Priority");
            field_Priority.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            field_Priority.SetEditSize(50);
            fields.Add(field_Priority);

            // Details
            var field_Details = new UDOTableField();
            field_Details.SetName("Details");
            field_Details.SetDescription("Details");
            field_Details.SetType(SAPbobsCOM.BoFieldTypes.db_Alpha);
            // Details is the only field here that sets its subtype explicitly, to none.
            field_Details.SetSubType(SAPbobsCOM.BoFldSubTypes.st_None);
            field_Details.SetEditSize(100);
            fields.Add(field_Details);

            return fields;
        }

        /// <summary>
        /// No key is declared, so nothing at table level stops two lines from sharing an
        /// ActivityId.
        /// </summary>
        private List<IUDOTableKey> CreateKeysCollection()
        {
            return new List<IUDOTableKey>();
        }
    }
}
