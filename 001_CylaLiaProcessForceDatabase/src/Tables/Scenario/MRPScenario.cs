/*
 * Describes the MRP scenario master-data object for SAP Business One. It has one header table
 * whose columns are mostly one-character flags, plus dates, times, numbers, memos and run
 * identifiers, with four find columns, archiving, change logging and a permission entry.
 * CreateUDOTable assembles the description from three private builders, for fields, find columns
 * and keys, and wraps them in a UDOTable registered under HEADER_TABLE_NAME and OBJECT_CODE.
 * SetChildTables lists the eight child table classes by simple name. No state is kept between
 * calls and nothing here calls the connection, so the class only produces a schema description.
 */
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.Scenario
{
    [TableInstall]
    public partial class MRPScenario : UDOManager
    {
        /// <summary>
        /// The connection is only handed on to the base class; this class declares no fields of its
        /// own, so every value it produces comes from the constants and builder methods below.
        /// </summary>
        public MRPScenario(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Builds the whole object description in one pass. The authorization entry comes first,
        /// then the header columns, find columns and an empty key list, all passed to the UDOTable
        /// constructor, and the object initializer sets the remaining behaviour flags. Each call
        /// creates a new UDOTable and new lists, so repeated calls give independent descriptions
        /// and never share one instance.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The only permission entry reuses the header table name and description, and
            // BoUPTOptions.bou_FullReadNone offers the levels full, read-only and none. This list
            // is later handed to the AuthorizationUDO below, so an entry added here appears under
            // that parent node.
            List<DocumentAuthorizationInfo> authorizations = new List<DocumentAuthorizationInfo> {
                new DocumentAuthorizationInfo(HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, "DORBEFEN_SETUP", BoUPTOptions.bou_FullReadNone, 2,HEADER_TABLE_NAME)
            };

            List<DocumentLayoutInfo> layoutInfos = new List<DocumentLayoutInfo>();

            // The columns and find columns are built before the table because the find list names
            // U_StartDate and U_EndDate. SAP Business One stores a user field named StartDate as
            // U_StartDate, so those two find columns only resolve while the fields keep these
            // names.
            List<IUDOField> fieldsForHeaderTable = CreateFieldsForHeaderTable();
            List<IUDOFindColumn> findColumns = CreateFindColumnsList();
            // bott_MasterData makes this a master-data table, which is why Code and Name can serve
            // as find columns without being declared among the fields. Only archiving, deletion,
            // find and logging are switched on; cancel, close, year transfer and the generated
            // default form stay off. The archive flag is paired with ArchiveTableName.
            // HEADER_TABLE_NAME serves as both table name and registered object name, with
            // OBJECT_CODE as the code.
            var udoTable = new UDOTable(fieldsForHeaderTable, findColumns, HEADER_TABLE_NAME, HEADER_TABLE_DESCRIPTION, BoUTBTableType.bott_MasterData, CreateKeys())
            {
                RegisteredUDOName = HEADER_TABLE_NAME,
                RegisteredUDOCode = OBJECT_CODE,
                CanArchive = BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = ARCHIVE_TABLE_NAME,
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations)
            };
            return udoTable;
        }
        /// <summary>
        /// Returns four find columns in this order: Code, Name, U_EndDate and U_StartDate, so end
        /// date comes before start date, the reverse of the field order below. Each alias is the
        /// stored column name, while the description is the label shown for it; for the two date
        /// fields the labels drop the U_ prefix.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsList()
        {
            var output = new List<IUDOFindColumn>();
            IUDOFindColumn column;
            // A new UDOFindColumn is created before every alias. Setting the second alias on the
            // first object instead would change the entry already in the list, and adding it again
            // would put the same reference in twice.
            column = new UDOFindColumn();
            column.SetColumnAlias("Code");
            column.SetColumnDescription("Code");
            output.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("Name");
            column.SetColumnDescription("Name");
            output.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_EndDate");
            column.SetColumnDescription("EndDate");
            output.Add(column);
            column = new UDOFindColumn();
            column.SetColumnAlias("U_StartDate");
            column.SetColumnDescription("StartDate");
            output.Add(column);
            return output;
        }
        /// <summary>
        /// Returns an empty list, so no user-defined keys are requested. Nothing in this table, for
        /// example two scenarios with the same start and end dates, is kept unique by a key
        /// declared here.
        /// </summary>
        private List<IUDOTableKey> CreateKeys()
        {
            var output = new List<IUDOTableKey>();


            return output;
        }
        /// <summary>
        /// Returns the header columns in declaration order, each a fresh UDOTableField added right
        /// after its setters run. Names are given without the U_ prefix that SAP Business One adds
        /// when storing user fields. Most columns are one-character flags with SetEditSize(1) and a
        /// default of "N", so a new scenario starts with those options off; the few defaulting to
        /// "Y", "C" or "B" are noted where they appear. Dates, numeric values, memo texts and two
        /// fifty-character run identifiers follow toward the end.
        /// </summary>
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            var output = new List<IUDOField>();
            IUDOField field;
            // StartDate and EndDate back the U_StartDate and U_EndDate find columns; only
            // StartDate sets an edit size, 10.
            field = new UDOTableField();
            field.SetName("StartDate");
            field.SetDescription("Start Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("EndDate");
            field.SetDescription("EndDate");
            field.SetType(BoFieldTypes.db_Date);
            output.Add(field);
            field = new UDOTableField();
            // Period is a single character with no default, so nothing here fills it on new rows,
            // unlike the flags that follow.
            field.SetName("Period");
            field.SetDescription("Period");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            output.Add(field);
            field = new UDOTableField();
            // From here on each flag follows the same pattern: db_Alpha with an edit size of 1 and
            // a default of "N", so a value holds one character such as "Y" or "N".
            field.SetName("ConsHolidaysProd");
            field.SetDescription("ConsHolidaysProd");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ConsHolidaysPur");
            field.SetDescription("ConsHolidaysPur");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("SalesQuotation");
            field.SetDescription("SalesQuotation");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("SalesOrder");
            field.SetDescription("SalesOrder");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("SAgreements");
            field.SetDescription("SAgreements");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("InvTrReq");
            field.SetDescription("Inventory Tr Request");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RecSales");
            field.SetDescription("Recurring Sales");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("Forecast");
            field.SetDescription("Forecast");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReserveInvoice");
            field.SetDescription("ReserveInvoice");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            // IncludeRevision and the next column, UseInternalLeadTime, default to "Y", so these
            // two start switched on while the flags around them start off.
            field.SetName("IncludeRevision");
            field.SetDescription("IncludeRevision");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("UseInternalLeadTime");
            field.SetDescription("UseInternalLeadTime");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ManOrdr");
            field.SetDescription("ManufacturingOrders");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("PurQuot");
            field.SetDescription("PurchaseQuotations");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("PurReq");
            field.SetDescription("PurchaseRequests");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("PurOrder");
            field.SetDescription("PurchaseOrder");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("PAgreements");
            field.SetDescription("PurchaseBlanketAgreements");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RecPur");
            field.SetDescription("RecurringPurchase");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            // The columns prefixed Re have descriptions beginning with Restrict and sit beside the
            // document-type flags above, e.g. ReSalsOrdr beside SalesOrder. Each again defaults to
            // "N". ReItems at the end of the group has no unprefixed partner among these fields.
            field.SetName("ReSalsQuot");
            field.SetDescription("Restrict Sales Quot");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReSalsOrdr");
            field.SetDescription("Restrict Sales Order");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReSAgreements");
            field.SetDescription("Restrict Sales Agreements");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReInvTrReq");
            field.SetDescription("Restrict Inventory Request");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReInvTrReqPlnStock");
            field.SetDescription("Restrict Inventory Request P. Stock");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReRecSales");
            field.SetDescription("Restrict Recurring Sales");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReForecast");
            field.SetDescription("Restrict Forecast");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReResrvInv");
            field.SetDescription("Restrict Reserve Invoices");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReManOrdr");
            field.SetDescription("Restrict Manufacturing Orders");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RePurQuot");
            field.SetDescription("Restrict Purchase Quot");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RePurReq");
            field.SetDescription("Restrict Purchase Request");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RePurOrder");
            field.SetDescription("Restrict Purchase Order");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RePAgreements");
            field.SetDescription("Restrict Purchase Agreements");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReRecPur");
            field.SetDescription("Restrict RecurringPurchase");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReItems");
            field.SetDescription("Restrict Items");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            // MRPMode is the only one-character column defaulting to "C"; the code gives no list
            // of its other values.
            field.SetName("MRPMode");
            field.SetDescription("MRPMode");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "C";
            output.Add(field);
            field = new UDOTableField();
            // The four Batch flags default to "N"; BatchExpFrom and BatchExpTo below are date
            // columns.
            field.SetName("BatchReleased");
            field.SetDescription("BatchReleased");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("BatchNotAcc");
            field.SetDescription("Batch Not Accessible");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("BatchLocked");
            field.SetDescription("Batch Locked");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("BatchExpDate");
            field.SetDescription("Batch by Exp Date");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("BatchExpFrom");
            field.SetDescription("Batch Exp From");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(1);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("BatchExpTo");
            field.SetDescription("Batch Exp To");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(1);
            output.Add(field);
            field = new UDOTableField();
            // LastExecutedDate and LastExecutedTime form a date and time pair. The time column is
            // a db_Date with the st_Time subtype, the way SAP Business One declares time fields,
            // and its default "0" stands for 00:00.
            field.SetName("LastExecutedDate");
            field.SetDescription("Last Executed On");
            field.SetType(BoFieldTypes.db_Date);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("LastExecutedTime");
            field.SetDescription("Last Executed On");
            field.SetEditSize(0);
            field.DefaultValue = "0";
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            output.Add(field);
            field = new UDOTableField();
            // PeriodLength is numeric with no edit size or default.
            field.SetName("PeriodLength");
            field.SetDescription("PeriodLength");
            field.SetType(BoFieldTypes.db_Numeric);
            output.Add(field);
            // IgnoreCumulativeLT and LeadTimeForMakeItems default to "N"; SortBy after them is one
            // character with no default.
            field = new UDOTableField();
            field.SetName("IgnoreCumulativeLT");
            field.SetDescription("Ignore Cumulative Lead Time");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("LeadTimeForMakeItems");
            field.SetDescription("Lead Time For Make Items");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("SortBy");
            field.SetDescription("Sort By");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            output.Add(field);
            field = new UDOTableField();
            // Status defaults to "N" like the flags, though the code names no other values for it.
            field.SetName("Status");
            field.SetDescription("Status");
            field.SetType(BoFieldTypes.db_Alpha);
            field.DefaultValue = "N";
            field.SetEditSize(1);
            output.Add(field);
            // The three Disp flags and Simulation all default to "N".
            field = new UDOTableField();
            field.SetName("DispItmNoReq");
            field.SetDescription("Display Items with no requirments");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("DispSelctItemOnly");
            field.SetDescription("Display Selected Items Only");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("DispRcmBeyondEndDate");
            field.SetDescription("Display Future Recommendations");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("Simulation");
            field.SetDescription("Simulation");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            // The two planner levels and ScenarioOwner are five-digit numeric columns with no
            // default.
            field.SetName("Planner1Level");
            field.SetDescription("Planner 1 Level");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(5);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("Planner2Level");
            field.SetDescription("Planner 2 Level");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(5);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ScenarioOwner");
            field.SetDescription("Scenario Owner");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(5);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ExclOnItems");
            field.SetDescription("Exclusivity On Items");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            // BPLId is numeric without an edit size. ReInvLvl after it is the only alpha column
            // two characters wide, and it has no default.
            field.SetName("BPLId");
            field.SetDescription("BPLId");
            field.SetType(BoFieldTypes.db_Numeric);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReInvLvl");
            field.SetDescription("Inventory Level");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(2);
            output.Add(field);
            field = new UDOTableField();
            // AllItems defaults to "Y", as does AllWarehouses further down.
            field.SetName("AllItems");
            field.SetDescription("All Items");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("IncHisData");
            field.SetDescription("Include Historical Data");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("ReservationProps");
            field.SetDescription("Reservation Proposals");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            // The Rcm columns mix defaults: RcmDefWhse and RcmMOR start as "Y", RcmPO as "N", and
            // RcmConsumeMtd as "B".
            field.SetName("RcmDefWhse");
            field.SetDescription("RcmDefWhs");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RcmPO");
            field.SetDescription("RcmPO");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RcmMOR");
            field.SetDescription("RcmMOR");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RcmConsumeMtd");
            field.SetDescription("Consumption Method");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "B";
            output.Add(field);
            field = new UDOTableField();
            // Days backward and forward are numeric with an edit size of 11 and no default, so
            // both stay empty until a value is written.
            field.SetName("RcmDaysBack");
            field.SetDescription("Days Backward");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RcmDaysFwrd");
            field.SetDescription("Days Forward");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            output.Add(field);
            field = new UDOTableField();
            // ConsUpSO is another one-character flag defaulting to "N", and UserSign2 after it is
            // an 11-digit numeric column with no default.
            field.SetName("ConsUpSO");
            field.SetDescription("ConsUpSO");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("UserSign2");
            field.SetDescription("UserSign2");
            field.SetType(BoFieldTypes.db_Numeric);
            field.SetEditSize(11);
            output.Add(field);
            field = new UDOTableField();
            // RcmCalDate and RcmCalTime repeat the date-plus-time pattern of LastExecutedDate and
            // LastExecutedTime, but give the time no default.
            field.SetName("RcmCalDate");
            field.SetDescription("Calculated Date");
            field.SetType(BoFieldTypes.db_Date);
            field.SetEditSize(10);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("RcmCalTime");
            field.SetDescription("Calculated Time");
            field.SetType(BoFieldTypes.db_Date);
            field.SetSubType(BoFldSubTypes.st_Time);
            output.Add(field);
            field = new UDOTableField();
            // RcmSaved defaults to "N", so a new row starts with this flag off.
            field.SetName("RcmSaved");
            field.SetDescription("Recommendations saved");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            // Result, DebugResult and LastErrorMsg are memo columns and set no edit size.
            field = new UDOTableField();
            field.SetName("Result");
            field.SetDescription("Result");
            field.SetType(BoFieldTypes.db_Memo);
            output.Add(field);
            field = new UDOTableField();
            field.SetName("DebugResult");
            field.SetDescription("Debug Result");
            field.SetType(BoFieldTypes.db_Memo);
            output.Add(field);
            // These two run-id columns use their own UDOTableField variables instead of field.
            // Each is still a new instance added once, and both take up to 50 characters.
            UDOTableField udoTableField = new UDOTableField();
            udoTableField.SetName("LastRunId");
            udoTableField.SetDescription("Last Run Id");
            udoTableField.SetType(BoFieldTypes.db_Alpha);
            udoTableField.SetEditSize(50);
            output.Add(udoTableField);
            UDOTableField udoTableField2 = new UDOTableField();
            udoTableField2.SetName("LastSvRcmRunId");
            udoTableField2.SetDescription("Last Saved Run Id");
            udoTableField2.SetType(BoFieldTypes.db_Alpha);
            udoTableField2.SetEditSize(50);
            output.Add(udoTableField2);
            field = new UDOTableField();
            field.SetName("LastErrorMsg");
            field.SetDescription("Last Error Message");
            field.SetType(BoFieldTypes.db_Memo);
            output.Add(field);
            field = new UDOTableField();
            // ExcludeExpiryBatches defaults to "N" and AllWarehouses to "Y".
            field.SetName("ExcludeExpiryBatches");
            field.SetDescription("ExcludeExpiryBatches");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "N";
            output.Add(field);
            field = new UDOTableField();
            field.SetName("AllWarehouses");
            field.SetDescription("All Items");
            field.SetType(BoFieldTypes.db_Alpha);
            field.SetEditSize(1);
            field.DefaultValue = "Y";
            output.Add(field);
            // MRPProcessingMethod is ten characters wide with no default. It is the last column,
            // so columns appended after it leave the existing order unchanged.
            var udoTableField3 = new UDOTableField();
            udoTableField3.SetName("MRPProcessingMethod");
            udoTableField3.SetDescription("Processing Method");
            udoTableField3.SetType(BoFieldTypes.db_Alpha);
            udoTableField3.SetEditSize(10);
            output.Add(udoTableField3);
            // The returned list holds every column in the order it was added, and CreateUDOTable
            // passes it on unchanged.
            return output;

        }
        /// <summary>
        /// Registers the eight child tables by simple class name taken from typeof(...).Name. The
        /// strings carry no namespace, so two child classes of the same name in different
        /// namespaces would give identical entries, and renaming a child class changes the name
        /// registered here.
        /// </summary>
        protected override void SetChildTables()
        {
            this.ChildTablesClasses.AddRange(new[] {
                typeof(MRPWhsConf).Name,
                typeof(MRPRestrictions).Name,
                typeof(MRPItems).Name,
                typeof(MRPForecasts).Name,
                typeof(MRPTempItemsData).Name,
                typeof(MRPItemsVendorLeadTimesTable).Name,
                typeof(MRPItemsVendorInternalLeadTimesTable).Name,
                typeof(MRPExtractedDocuments).Name,
            });
        }
    }
}
