/*
 * Defines the pick order header as an SAP Business One document UDO and ties the line tables to
 * it. CreateUDOTable gathers an authorization entry, the header fields, the find columns and a
 * print layout chosen by database type. It then sets the object's capabilities: logging, find,
 * archive and series numbering are on, while cancel, delete, close, the default form and year
 * transfer are off. SetChildTables names the four line table classes as strings.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using CylaLia.Core.Translations;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.PickOrder
{
    [TableInstall]
    public partial class PickOrderTable : UDOManager
    {
        public PickOrderTable(IUIDIConnection connection) : base(connection)
        {

        }

        protected override IUDOTable CreateUDOTable()
        {
            // One authorization entry covers this object and the extra codes in the string array,
            // which includes ObjectCode itself; bou_FullReadNone offers full, read-only and none
            // levels.
            var authorizations = new List<DocumentAuthorizationInfo>();
            authorizations.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_INVTR", BoUPTOptions.bou_FullReadNone, 4,
                new string[] { ObjectCode, "DORBEFEN_POrdBtchSel", "POBinAlloc", "DORBEFEN_POrdSrlSel" }));



            var fieldsCollection = CreateFieldsForHeaderTable();
            var layouts = new List<DocumentLayoutInfo>();
            // Only MsSql2008 gets the SQL Server report; every other DatabaseType value, HANA
            // included, gets the HANA report.
            if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.MsSql2008)
                layouts.Add(new DocumentLayoutInfo("Pick Order ( ProcessForce )",
                                                                    @"UI\Reports\PF_PICKORDER_SQL_EN.rpt", true, SAPbouiCOM.BoLanguages.ln_English));
            else
                layouts.Add(new DocumentLayoutInfo("Pick Order (ProcessForce)",
                                                   @"UI\Reports\PF_PICKORDER_HANA_ENv5.rpt", true,
                                                   SAPbouiCOM.BoLanguages.ln_English));
            // This overload also takes the find columns, and bott_Document makes this the header
            // table that the line tables sit under.
            IUDOTable result = new UDOTable(fieldsCollection, CreateFindColumnsCollection(), TableName,
                                            TableDescription, BoUTBTableType.bott_Document);
            // Registered under ObjectDescription, whereas the line tables register under
            // TableName.
            result.RegisteredUDOName = ObjectDescription;
            result.RegisteredUDOCode = ObjectCode;
            result.CanLog = BoYesNoEnum.tYES;
            result.CanFind = BoYesNoEnum.tYES;
            result.CanArchive = BoYesNoEnum.tYES;
            // With cancel, delete and close disabled, the standard UDO actions cannot cancel,
            // remove or close a pick order.
            result.CanCancel = BoYesNoEnum.tNO;
            result.CanDelete = BoYesNoEnum.tNO;
            result.CanClose = BoYesNoEnum.tNO;
            // Series management makes document numbers come from numbering series, which matches
            // the Series and DocNum find columns.
            result.ManageSeries = BoYesNoEnum.tYES;
            result.CanCreateDefaultForm = BoYesNoEnum.tNO;
            result.CanYearTransfer = BoYesNoEnum.tNO;
            result.ArchiveTableName = "DORBEFEN_APOR";
            // The report type's layout list holds exactly the one layout chosen above.
            result.ReportType = new ReportTypeUDO("PickOrderReportType", "", ObjectCode, layouts);
            // Authorizations are grouped under CT_ProcessForce, using the same full, read-only and
            // none option.
            result.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force",
                                                         BoUPTOptions.bou_FullReadNone, authorizations);
            return result;
        }

        protected override void SetChildTables()
        {
            // Child tables are given as class-name strings: the three line tables with archive
            // targets APOR1 to APOR3, plus PickOrderBinAllocationsTable.
            ChildTablesClasses.AddRange(new[] {
                "PickOrderRequiredItemsTable","PickOrderPickedItemsTable","PickOrderRelationsTable","PickOrderBinAllocationsTable"
            });
        }
        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> fields = new List<IUDOField>();

            IUDOField dateField = new UDOTableField();
            dateField.SetName("Date");
            dateField.SetDescription("Date");
            dateField.SetType(BoFieldTypes.db_Date);
            fields.Add(dateField);

            IUDOField remarksField = new UDOTableField();
            remarksField.SetName("Remarks");
            remarksField.SetDescription("Remarks");
            // Memo type, so no edit size is set, unlike the alpha fields.
            remarksField.SetType(BoFieldTypes.db_Memo);
            fields.Add(remarksField);

            IUDOField ref2Field = new UDOTableField();
            ref2Field.SetName("Ref2");
            ref2Field.SetDescription("Ref2");
            ref2Field.SetType(BoFieldTypes.db_Alpha);
            ref2Field.SetEditSize(11);
            fields.Add(ref2Field);

            // One character, defaulting to O, with valid values O, S and C. The stored codes are
            // fixed here, while their labels come from translation keys.
            IUDOField statusField = new UDOTableField();
            statusField.SetName("Status");
            statusField.SetDescription("Status");
            statusField.SetType(BoFieldTypes.db_Alpha);
            statusField.SetEditSize(1);
            statusField.DefaultValue = "O";
            statusField.ValidValuesMD.Add("O", Translation.GetTranslatedMessage("DORBEFEN_PickStatusO"));
            statusField.ValidValuesMD.Add("S", Translation.GetTranslatedMessage("DORBEFEN_PickStatusS"));
            statusField.ValidValuesMD.Add("C", Translation.GetTranslatedMessage("DORBEFEN_PickStatusC"));
            fields.Add(statusField);

            IUDOField employeeField = new UDOTableField();
            employeeField.SetName("Employee");
            employeeField.SetDescription("Employee");
            employeeField.SetType(BoFieldTypes.db_Numeric);
            employeeField.SetEditSize(10);
            fields.Add(employeeField);
            return fields;
        }
        /// <summary>
        /// Aliases are database column names. The system columns DocEntry, DocNum and Series appear
        /// as they are, while user fields carry the U_ prefix SAP Business One gives user-defined
        /// fields, so Date becomes U_Date.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            List<IUDOFindColumn> columns = new List<IUDOFindColumn>();

            IUDOFindColumn docEntry = new UDOFindColumn();
            docEntry.SetColumnAlias("DocEntry");
            docEntry.SetColumnDescription("Document No.");
            columns.Add(docEntry);

            IUDOFindColumn docNum = new UDOFindColumn();
            docNum.SetColumnAlias("DocNum");
            docNum.SetColumnDescription("Document No.");
            columns.Add(docNum);

            IUDOFindColumn series = new UDOFindColumn();
            series.SetColumnAlias("Series");
            series.SetColumnDescription("Series");
            columns.Add(series);

            IUDOFindColumn date = new UDOFindColumn();
            date.SetColumnAlias("U_Date");
            date.SetColumnDescription("Date");
            columns.Add(date);

            IUDOFindColumn remarks = new UDOFindColumn();
            remarks.SetColumnAlias("U_Remarks");
            remarks.SetColumnDescription("Remarks");
            columns.Add(remarks);

            IUDOFindColumn ref2 = new UDOFindColumn();
            ref2.SetColumnAlias("U_Ref2");
            ref2.SetColumnDescription("Ref2");
            columns.Add(ref2);

            // Status is the last find column; Employee is not in the list, so it does not appear
            // among the find columns.
            IUDOFindColumn status = new UDOFindColumn();
            status.SetColumnAlias("U_Status");
            status.SetColumnDescription("Status");
            columns.Add(status);

            return columns;
        }
    }
}
