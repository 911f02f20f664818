/*
 * Declares the trade master-data object and its two line tables. TradeTable builds a master-data
 * table with Description and Class fields, a find screen over code, description and class, and one
 * authorization entry grouped under a Process Force category. SetChildTables links it to
 * TradeRatesTable and TradeQualificationsTable by class name. Those two build master-data-lines
 * tables and set no object code, find, log or delete flags of their own.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.ProcessForce.Database.Tables.PlantMaintenance.MaintenanceOrderTemplate;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.PlantMaintenance.Trade
{
    /// <summary>
    /// The maintenance trade (object DORBEFEN_Trade), which no class of the first commit declares:
    /// written from the trade screen (its form and handlers bind code, description and class, and
    /// the rates and qualifications lines DORBEFEN_TRD1 and DORBEFEN_TRD2) and the API's object
    /// ObjectTypes.DORBEFEN_OTRD names. The task, order template and schedule screens open a trade
    /// by its code.
    /// </summary>
    [TableInstall]
    public class TradeTable : UDOManager
    {
        public TradeTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override string TableName => "DORBEFEN_OTRD";

        protected override string TableDescription => "Trades";

        protected override string ObjectCode => "DORBEFEN_Trade";

        protected override IUDOTable CreateUDOTable()
        {
            // One authorization entry for this object, built from the table name, description,
            // object code and the plant maintenance role. The AuthorizationUDO set at the end of
            // CreateUDOTable wraps it.
            var authorizations = new List<DocumentAuthorizationInfo>();
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_PMSET", BoUPTOptions.bou_FullReadNone, JsonRoles.PlantMaintenance, ObjectCode));
            var columns = new List<IUDOFindColumn>();
            // Find columns use database aliases: Code is the object's own key, and the fields
            // declared below as Description and Class are read as U_Description and U_Class. Each
            // column's description is simply its alias.
            foreach (var alias in new[] { "Code", "U_Description", "U_Class" })
            {
                var column = new UDOFindColumn();
                column.SetColumnAlias(alias);
                column.SetColumnDescription(alias);
                columns.Add(column);
            }
            // Header of a master-data object with two alpha fields of sizes 250 and 100. No keys
            // are passed.
            IUDOTable table = new UDOTable(new List<IUDOField> { UDOFieldFactory.Create("Description", "Description", BoFieldTypes.db_Alpha, 250), UDOFieldFactory.Create("Class", "Class", BoFieldTypes.db_Alpha, 100) },
                columns, TableName, TableDescription, BoUTBTableType.bott_MasterData, new List<IUDOTableKey>());
            table.RegisteredUDOCode = ObjectCode;
            table.RegisteredUDOName = TableName;
            table.CanLog = BoYesNoEnum.tYES;
            // Find is enabled on the header; the line tables below pass no such flag.
            table.CanFind = BoYesNoEnum.tYES;
            table.CanArchive = BoYesNoEnum.tNO;
            table.CanCancel = BoYesNoEnum.tNO;
            table.CanDelete = BoYesNoEnum.tYES;
            table.CanClose = BoYesNoEnum.tNO;
            table.CanCreateDefaultForm = BoYesNoEnum.tNO;
            table.CanYearTransfer = BoYesNoEnum.tNO;
            table.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizations);
            return table;
        }

        protected override void SetChildTables()
        {
            // Children are named as strings, so renaming TradeRatesTable or
            // TradeQualificationsTable needs the same change here. Rates are listed first and
            // qualifications second, as their names DORBEFEN_TRD1 and DORBEFEN_TRD2 run.
            ChildTablesClasses.AddRange(new[] { "TradeRatesTable", "TradeQualificationsTable" });
        }
    }

    /// <summary>The rates of a trade (DORBEFEN_TRD1): type of hours, department, hourly rate in a currency, from and to date.</summary>
    [TableInstall(2)]
    public class TradeRatesTable : UDOManager
    {
        public TradeRatesTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override string TableName => "DORBEFEN_TRD1";

        protected override string TableDescription => "Trade Rates";

        protected override IUDOTable CreateUDOTable()
        {
            // HourlyRate is a float with the price subtype and edit size 0. The two dates are
            // created without a size. Currency holds at most 3 characters and Department at most
            // 10.
            return new UDOTable(new List<IUDOField>
            {
                UDOFieldFactory.Create("TypeOfHours", "Type of Hours", BoFieldTypes.db_Alpha, 30),
                UDOFieldFactory.Create("Department", "Department", BoFieldTypes.db_Alpha, 10),
                UDOFieldFactory.Create("HourlyRate", "Hourly Rate", BoFieldTypes.db_Float, 0, BoFldSubTypes.st_Price),
                UDOFieldFactory.Create("Currency", "Currency", BoFieldTypes.db_Alpha, 3),
                UDOFieldFactory.Create("StartDate", "Start Date", BoFieldTypes.db_Date),
                UDOFieldFactory.Create("EndDate", "End Date", BoFieldTypes.db_Date),
            }, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, new List<IUDOTableKey>());
        }

        protected override void SetChildTables()
        {
        }
    }

    /// <summary>The qualifications a trade asks for (DORBEFEN_TRD2): the qualification's code, description and class.</summary>
    [TableInstall(2)]
    public class TradeQualificationsTable : UDOManager
    {
        public TradeQualificationsTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override string TableName => "DORBEFEN_TRD2";

        protected override string TableDescription => "Trade Qualifications";

        protected override IUDOTable CreateUDOTable()
        {
            // Each row keeps the qualification's code, description and class as plain text
            // columns. Nothing in this table declares a link to the qualification table.
            return new UDOTable(new List<IUDOField>
            {
                UDOFieldFactory.Create("QualificationCode", "Qualification Code", BoFieldTypes.db_Alpha, 50),
                UDOFieldFactory.Create("Description", "Description", BoFieldTypes.db_Alpha, 250),
                UDOFieldFactory.Create("Class", "Class", BoFieldTypes.db_Alpha, 100),
            }, TableName, TableDescription, BoUTBTableType.bott_MasterDataLines, new List<IUDOTableKey>());
        }

        protected override void SetChildTables()
        {
        }
    }
}
