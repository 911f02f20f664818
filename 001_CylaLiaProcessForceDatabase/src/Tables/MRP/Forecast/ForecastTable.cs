/*
 * Declares the schema and registration settings for a forecast header table. CreateUDOTable builds
 * a master-data table from three helpers: the header fields, the columns offered in the find
 * dialog, and a unique key on the forecast code. It then sets which operations the registered
 * object allows and attaches one authorization entry. SetChildTables names RowsTable as the lines
 * table, whose rows hold item, warehouse, date and quantity for each forecast.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.MRP.Forecast
{
    [TableInstall(1)]
    public partial class ForecastTable : UDOManager
    {
        public ForecastTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// The three helper lists are built once and passed to the UDOTable constructor. Changes to
        /// fields, find columns or keys therefore belong in those helpers, not here.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // The list holds a single entry. Its object list contains ObjectCode, the same code
            // assigned to RegisteredUDOCode below. bou_FullReadNone offers the full, read-only and
            // none permission levels.
            var authorizations = new List<DocumentAuthorizationInfo>(1);
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_QCSET",
                                                             BoUPTOptions.bou_FullReadNone, 2, new string[] {ObjectCode}));

            IUDOTable udoTable = new UDOTable(GetHeaderColumns(), GetFindColumns(), TableName, TableDescription,
                                              BoUTBTableType.bott_MasterData, GetHeaderKeys());

            udoTable.RegisteredUDOCode = ObjectCode;
            udoTable.RegisteredUDOName = TableName;
            udoTable.ArchiveTableName = ArchiveTableName;
            // Logging, find and delete are enabled, while archive, cancel, close, the default form
            // and year transfer are turned off. CanFind works together with the columns from
            // GetFindColumns.
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanClose = BoYesNoEnum.tNO;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Places the entry above under a category given by a code and a display name, with the
            // same full, read and none levels.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);

            return udoTable;
        }

        protected override void SetChildTables()
        {
            // The string matches the RowsTable class name, so renaming that class means changing
            // this entry too. RowsTable is declared as master-data lines, which pairs with this
            // master-data header.
            ChildTablesClasses.AddRange(new string[] {"RowsTable"});
        }

        /// <summary>
        /// Each field gets a name, description, type and, for alpha fields, an edit size that caps
        /// its length; the two date fields take no size. Example: ForecastName accepts up to 250
        /// characters, while View accepts exactly one.
        /// </summary>
        private List<IUDOField> GetHeaderColumns()
        {
            var columns = new List<IUDOField>();

            var forecastCode = new UDOTableField();
            forecastCode.SetName("ForecastCode");
            forecastCode.SetDescription("Forecast Code");
            forecastCode.SetType(BoFieldTypes.db_Alpha);
            forecastCode.SetEditSize(50);
            columns.Add(forecastCode);

            var forecastName = new UDOTableField();
            forecastName.SetName("ForecastName");
            forecastName.SetDescription("Forecast Name");
            forecastName.SetType(BoFieldTypes.db_Alpha);
            forecastName.SetEditSize(250);
            columns.Add(forecastName);

            var startDate = new UDOTableField();
            startDate.SetName("StartDate");
            startDate.SetDescription("Start Date");
            startDate.SetType(BoFieldTypes.db_Date);
            columns.Add(startDate);

            var endDate = new UDOTableField();
            endDate.SetName("EndDate");
            endDate.SetDescription("End Date");
            endDate.SetType(BoFieldTypes.db_Date);
            columns.Add(endDate);

            var ownerCode = new UDOTableField();
            ownerCode.SetName("OwnerCode");
            ownerCode.SetDescription("Owner Code");
            ownerCode.SetType(BoFieldTypes.db_Alpha);
            ownerCode.SetEditSize(50);
            columns.Add(ownerCode);

            var view = new UDOTableField();
            view.SetName("View");
            view.SetDescription("View");
            view.SetType(BoFieldTypes.db_Alpha);
            view.SetEditSize(1);
            columns.Add(view);

            return columns;
        }

        /// <summary>
        /// Each alias is a header field name with the U_ prefix given to user fields, so renaming a
        /// field in GetHeaderColumns means updating its alias here. OwnerCode is the one header
        /// field left out of the find list.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();

            var forecastCode = new UDOFindColumn();
            forecastCode.SetColumnAlias("U_ForecastCode");
            forecastCode.SetColumnDescription("Forecast Code");
            columns.Add(forecastCode);

            var forecastName = new UDOFindColumn();
            forecastName.SetColumnAlias("U_ForecastName");
            forecastName.SetColumnDescription("Forecast Name");
            columns.Add(forecastName);

            var startDate = new UDOFindColumn();
            startDate.SetColumnAlias("U_StartDate");
            startDate.SetColumnDescription("Start Date");
            columns.Add(startDate);

            var endDate = new UDOFindColumn();
            endDate.SetColumnAlias("U_EndDate");
            endDate.SetColumnDescription("End Date");
            columns.Add(endDate);

            var view = new UDOFindColumn();
            view.SetColumnAlias("U_View");
            view.SetColumnDescription("View");
            columns.Add(view);

            return columns;
        }

        /// <summary>
        /// Declares one index named Index over ForecastCode. Because it is marked unique, two
        /// forecast headers with the same code cannot both be stored.
        /// </summary>
        private List<IUDOTableKey> GetHeaderKeys()
        {
            var keys = new List<IUDOTableKey>();

            var getReqNumberKey = new UDOTableKey("Index", TableName, new string[] {"ForecastCode"});
            getReqNumberKey.Unique = BoYesNoEnum.tYES;

            keys.Add(getReqNumberKey);

            return keys;
        }
    }
}
