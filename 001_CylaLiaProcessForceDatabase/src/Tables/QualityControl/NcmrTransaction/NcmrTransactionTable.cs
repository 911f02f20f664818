/*
 * Defines the NCMR transaction document. CreateUDOTable builds its header from GetHeaderFields,
 * GetFindColumns and GetIndexes, then sets numbering series, capability flags, a printable layout
 * and an authorization entry. SetChildTables attaches three line tables (defects, reasons and
 * attachments) by class name, and the defects and attachments classes register under the same
 * UdoCode. The header carries the NCMR number, the related quality-control test number, a status,
 * four stage dates, memo texts for actions and notes, and three flags for purchased, manufactured
 * and returned items.
 */
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.NcmrTransaction
{
    [TableInstall]
    public partial class NcmrTransactionTable : UDOManager
    {
        public NcmrTransactionTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // Gives one permission entry under the DORBEFEN_QCONTR node, with full/read/none options.
            // This permission is keyed to UdoCode, so renaming the UDO code changes which
            // permission guards the document.
            var documentAuthorization = new List<DocumentAuthorizationInfo>()
            {
                new DocumentAuthorizationInfo(TableName,TableDescription, "DORBEFEN_QCONTR", BoUPTOptions.bou_FullReadNone, 2, UdoCode),
            };
            // Only an English layout is registered. The report is named by a path relative to
            // UI\Reports, and its title is the table description.
            var layoutInfo = new List<DocumentLayoutInfo>();
            layoutInfo.Add(new DocumentLayoutInfo(TableDescription, @"UI\Reports\PF_NCMR_EN.rpt", true,
                SAPbouiCOM.BoLanguages.ln_English));
            // bott_Document gives the header the system DocEntry, DocNum and Series columns, which
            // GetFindColumns lists alongside the user fields.
            IUDOTable udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_Document, GetIndexes());
            udoTable.RegisteredUDOCode = UdoCode;
            // The registered name here is UdoDescription, whereas InspectionLevel and the line
            // tables use TableName for it.
            udoTable.RegisteredUDOName = UdoDescription;
            udoTable.ArchiveTableName = ArchiveTableName;
            // ManageSeries turns on numbering series, which is why Series appears among the find
            // columns.
            udoTable.ManageSeries = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            // Closing is allowed while cancelling and archiving are not. Deletion stays allowed,
            // and no default form is generated.
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // The report type is tied to UdoCode and carries the English layout defined above.
            udoTable.ReportType = new ReportTypeUDO("NCMRTransactionReportType", "", UdoCode, layoutInfo);
            // Permissions for this document sit in the same CT_ProcessForce group as the
            // inspection level object.
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone,
                documentAuthorization
                );
            return udoTable;
        }

        protected override void SetChildTables()
        {
            // The names are plain strings, so the compiler does not catch a rename of any of these
            // classes, and this list has to be changed along with it.
            ChildTablesClasses.AddRange(new[]
            {
                "NcmrTransactionDefectsTable",
                "NcmrTransactionReasonsTable",
                "NcmrTransactionAttachmentsTable"
            });
        }

        /// <summary>
        /// NcmrNo and QcTestNo are numeric with edit size 11, and NcmrCrtCode is 20-character text.
        /// Status and the three item fields are two-character text, while the date and memo fields
        /// get no edit size.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            var result = new List<IUDOField>();
            IUDOField field1 = new UDOTableField();
            field1.SetName("NcmrNo");
            field1.SetDescription("NCMR Number");
            field1.SetType(BoFieldTypes.db_Numeric);
            field1.SetEditSize(11);
            result.Add(field1);


            IUDOField field3 = new UDOTableField();
            field3.SetName("QcTestNo");
            field3.SetDescription("Quality Control Test Number");
            field3.SetType(BoFieldTypes.db_Numeric);
            field3.SetEditSize(11);
            result.Add(field3);


            IUDOField field4 = new UDOTableField();
            field4.SetName("NcmrCrtCode");
            field4.SetDescription("NCMR Creator Code");
            field4.SetType(BoFieldTypes.db_Alpha);
            field4.SetEditSize(20);
            result.Add(field4);

            IUDOField field5 = new UDOTableField();
            field5.SetName("Status");
            field5.SetDescription("Status");
            field5.SetType(BoFieldTypes.db_Alpha);
            field5.SetEditSize(2);
            result.Add(field5);

            // Created, Started, OnHold and Closed are separate date fields, so each stage keeps
            // its own date.
            IUDOField field6 = new UDOTableField();
            field6.SetName("Created");
            field6.SetDescription("Created Date");
            field6.SetType(BoFieldTypes.db_Date);
            result.Add(field6);

            IUDOField field7 = new UDOTableField();
            field7.SetName("Started");
            field7.SetDescription("Started Date");
            field7.SetType(BoFieldTypes.db_Date);
            result.Add(field7);

            IUDOField field8 = new UDOTableField();
            field8.SetName("OnHold");
            field8.SetDescription("On-Hold Date");
            field8.SetType(BoFieldTypes.db_Date);
            result.Add(field8);

            IUDOField field9 = new UDOTableField();
            field9.SetName("Closed");
            field9.SetDescription("Closed Date");
            field9.SetType(BoFieldTypes.db_Date);
            result.Add(field9);


            IUDOField field10 = new UDOTableField();
            field10.SetName("Remarks");
            field10.SetDescription("Remarks");
            field10.SetType(BoFieldTypes.db_Memo);
            result.Add(field10);

            IUDOField field11 = new UDOTableField();
            // The three action texts and Notes set the st_None subtype explicitly, while Remarks
            // leaves it unset.
            field11.SetName("CorrAction");
            field11.SetDescription("Corrective Action");
            field11.SetType(BoFieldTypes.db_Memo);
            field11.SetSubType(BoFldSubTypes.st_None);
            result.Add(field11);

            IUDOField field12 = new UDOTableField();
            field12.SetName("ContAction");
            field12.SetDescription("Containment Action");
            field12.SetType(BoFieldTypes.db_Memo);
            field12.SetSubType(BoFldSubTypes.st_None);
            result.Add(field12);


            IUDOField field13 = new UDOTableField();
            field13.SetName("RecAction");
            field13.SetDescription("Recommended Action");
            field13.SetType(BoFieldTypes.db_Memo);
            field13.SetSubType(BoFldSubTypes.st_None);
            result.Add(field13);

            // PurItems, ManItems and RetItems are each two characters wide, one per item origin.
            IUDOField field14 = new UDOTableField();
            field14.SetName("PurItems");
            field14.SetDescription("Purchased Items");
            field14.SetType(BoFieldTypes.db_Alpha);
            field14.SetEditSize(2);
            result.Add(field14);
            IUDOField field15 = new UDOTableField();
            field15.SetName("ManItems");
            field15.SetDescription("Manufactured Items");
            field15.SetType(BoFieldTypes.db_Alpha);
            field15.SetEditSize(2);
            result.Add(field15);

            IUDOField field16 = new UDOTableField();
            field16.SetName("RetItems");
            field16.SetDescription("Returned Items");
            field16.SetType(BoFieldTypes.db_Alpha);
            field16.SetEditSize(2);
            result.Add(field16);


            IUDOField field17 = new UDOTableField();
            field17.SetName("Notes");
            field17.SetDescription("Notes");
            field17.SetType(BoFieldTypes.db_Memo);
            field17.SetSubType(BoFldSubTypes.st_None);
            result.Add(field17);

            return result;
        }


        /// <summary>
        /// Search columns list the three system document columns first, then the NCMR number,
        /// creator code and status user fields under their U_ names.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var result = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();
            column.SetColumnAlias("DocEntry");
            column.SetColumnDescription("DocEntry");

            result.Add(column);

            IUDOFindColumn column1 = new UDOFindColumn();
            column1.SetColumnAlias("DocNum");
            column1.SetColumnDescription("Document No.");

            result.Add(column1);

            IUDOFindColumn column2 = new UDOFindColumn();
            column2.SetColumnAlias("Series");
            column2.SetColumnDescription("Series");

            result.Add(column2);

            IUDOFindColumn column3 = new UDOFindColumn();
            column3.SetColumnAlias("U_NcmrNo");
            column3.SetColumnDescription("NCMR Number");

            result.Add(column3);

            IUDOFindColumn column4 = new UDOFindColumn();
            column4.SetColumnAlias("U_NcmrCrtCode");
            column4.SetColumnDescription("NCMR Creator Code");

            result.Add(column4);
            IUDOFindColumn column5 = new UDOFindColumn();
            column5.SetColumnAlias("U_Status");
            column5.SetColumnDescription("Status");

            result.Add(column5);

            return result;
        }


        /// <summary>
        /// A unique index on NcmrNo means two NCMR documents can't share a number; the defects
        /// table's index pairs this same field with DefCode.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            var result = new List<IUDOTableKey>();
            var index1 = new UDOTableKey("Index", TableName, "NcmrNo");
            index1.Unique = BoYesNoEnum.tYES;
            result.Add(index1);
            return result;
        }
    }
}
