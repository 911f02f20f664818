/*
 * Defines the pick receipt header as a document-type user-defined object with series numbering,
 * find columns, a report layout and permissions. CreateUDOTable gathers the header fields from
 * CreateFieldsForHeaderTable and the find columns from CreateFindColumnsCollection. It then picks
 * a report layout by database type and attaches a permission group. SetChildTables names the four
 * line tables that sit under this header, including PickReceiptRequiredItemsTable. Status
 * descriptions are looked up through translation keys while the fields are built.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Setup;

namespace CylaLia.ProcessForce.Database.Tables.PickReceipt
{
    [TableInstall]
    public partial class PickReceiptTable : UDOManager
    {
        /// <summary>
        /// The connection is only handed to the UDOManager base.
        /// </summary>
        public PickReceiptTable(IUIDIConnection connection) : base(connection) { }

        protected override IUDOTable CreateUDOTable()
        {
            var fields = CreateFieldsForHeaderTable();
            // A single permission entry, grouped under DORBEFEN_INVTR, covers the receipt and the
            // three related object codes in the array.
            var authorizationInfos = new List<DocumentAuthorizationInfo>();
            authorizationInfos.Add(new DocumentAuthorizationInfo(TableName, TableDescription, "DORBEFEN_INVTR",
                BoUPTOptions.bou_FullReadNone, 4, new string[] { ObjectCode, "DORBEFEN_PReceiptBatchS", "CT_BinAllocReceipt", "DORBEFEN_PReceiptSerSel" }));

            // Exactly one layout is added, so the report type always carries a single English
            // layout.
            var layouts = new List<DocumentLayoutInfo>();

            // ConnectionHolder.DbType picks the report file. MSSQL gets PF_PICKRECEIPT_SQL_EN.rpt
            // named Pick Receipt ( ProcessForce ); any other database type gets the HANA file
            // under a different layout name.
            if (ConnectionHolder.DbType == DatabaseType.MSSQL)
                layouts.Add(new DocumentLayoutInfo("Pick Receipt ( ProcessForce )", @"UI\Reports\PF_PICKRECEIPT_SQL_EN.rpt", true, SAPbouiCOM.BoLanguages.ln_English));
            else
                layouts.Add(new DocumentLayoutInfo("Pick Receipt List (ProcessForce)", @"UI\Reports\PF_PICKRECEIPT_HANA_ENv6.rpt", true, SAPbouiCOM.BoLanguages.ln_English));



            // RegisteredUDOName takes ObjectDescription here, while the line tables use TableName.
            // Receipts are found, logged and archived to DORBEFEN_APRE and get series numbering,
            // but they cannot be cancelled, deleted or closed.
            IUDOTable table = new UDOTable(fields, CreateFindColumnsCollection(), TableName, this.TableDescription, BoUTBTableType.bott_Document)
            {
                RegisteredUDOName = ObjectDescription,
                RegisteredUDOCode = ObjectCode,
                CanLog = SAPbobsCOM.BoYesNoEnum.tYES,
                CanFind = SAPbobsCOM.BoYesNoEnum.tYES,
                CanArchive = SAPbobsCOM.BoYesNoEnum.tYES,
                CanCancel = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tNO,
                ManageSeries = BoYesNoEnum.tYES,
                ReportType = new ReportTypeUDO("PickReceiptReportType", "", ObjectCode, layouts),
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanYearTransfer = BoYesNoEnum.tNO,
                ArchiveTableName = "DORBEFEN_APRE",
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationInfos)
            };

            return table;
        }

        protected override void SetChildTables()
        {
            // Child tables are referenced by class name through typeof(...).Name, so renaming any
            // of these four classes changes the string added here.
            ChildTablesClasses.AddRange(new[] { typeof(PickReceiptRelationsTable).Name, typeof(PickReceipt.PickReceiptPickedItemsTable).Name, typeof(PickReceipt.PickReceiptRequiredItemsTable).Name, typeof(PickReceipt.PickReceiptBinAllocationsTable).Name });
        }

        private List<IUDOField> CreateFieldsForHeaderTable()
        {
            List<IUDOField> result = new List<IUDOField>();
            // Date is a plain date column with no default value.
            var dateField = new UDOTableField();
            dateField.SetName("Date");
            dateField.SetDescription("Date");
            dateField.SetType(BoFieldTypes.db_Date);
            result.Add(dateField);

            var remarks = new UDOTableField();
            remarks.SetName("Remarks");
            remarks.SetDescription("Remarks");
            // Remarks is a memo column, so its length is not limited by an edit size.
            remarks.SetType(BoFieldTypes.db_Memo);
            result.Add(remarks);

            var ref2 = new UDOTableField();
            ref2.SetName("Ref2");
            ref2.SetDescription("Ref2");
            ref2.SetType(BoFieldTypes.db_Alpha);
            ref2.SetEditSize(11);
            result.Add(ref2);

            // Status defaults to O and its valid values are limited to O, S and C. Each
            // description is fetched by translation key when this method runs, so it reflects the
            // language in use at setup time.
            var status = new UDOTableField();
            status.SetName("Status");
            status.SetDescription("Status");
            status.SetType(BoFieldTypes.db_Alpha);
            status.SetEditSize(1);
            status.DefaultValue = "O";
            status.ValidValuesMD.Add("O", Translation.GetTranslatedMessage("DORBEFEN_PickStatusO"));
            status.ValidValuesMD.Add("S", Translation.GetTranslatedMessage("DORBEFEN_PickStatusS"));
            status.ValidValuesMD.Add("C", Translation.GetTranslatedMessage("DORBEFEN_PickStatusC"));
            result.Add(status);

            // Employee is numeric, up to ten digits, and is the one header field not offered as a
            // find column.
            var employee = new UDOTableField();
            employee.SetName("Employee");
            employee.SetDescription("Employee");
            employee.SetType(BoFieldTypes.db_Numeric);
            employee.SetEditSize(10);
            result.Add(employee);

            return result;
        }

        /// <summary>
        /// System columns DocEntry, DocNum and Series are listed without a prefix; user fields
        /// carry U_, so the Date field is searched as U_Date.
        /// </summary>
        private List<IUDOFindColumn> CreateFindColumnsCollection()
        {
            var result = new List<IUDOFindColumn>();

            var docEntry = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            docEntry.SetColumnAlias("DocEntry");
            docEntry.SetColumnDescription("Document No.");
            result.Add(docEntry);

            // DocNum has the same description, Document No., as DocEntry.
            var docNum = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            docNum.SetColumnAlias("DocNum");
            docNum.SetColumnDescription("Document No.");
            result.Add(docNum);

            var series = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            series.SetColumnAlias("Series");
            series.SetColumnDescription("Series");
            result.Add(series);

            var date = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            date.SetColumnAlias("U_Date");
            date.SetColumnDescription("Date");
            result.Add(date);

            var remarks = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            remarks.SetColumnAlias("U_Remarks");
            remarks.SetColumnDescription("Remarks");
            result.Add(remarks);

            var ref2 = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            ref2.SetColumnAlias("U_Ref2");
            ref2.SetColumnDescription("Ref2");
            result.Add(ref2);

            var status = new CylaLia.Core.DI.Setup.UDO.Model.UDOFindColumn();
            status.SetColumnAlias("U_Status");
            status.SetColumnDescription("Status");
            result.Add(status);

            return result;
        }

    }
}
