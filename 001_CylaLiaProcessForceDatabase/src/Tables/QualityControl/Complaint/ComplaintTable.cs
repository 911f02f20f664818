/*
 * Defines the complaint document header as a user-defined object of document type and returns it
 * to the UDOManager base through CreateUDOTable. Along with the table, it attaches print layouts,
 * a permission entry, numbering series and the columns offered in Find mode. SetChildTables names
 * the line tables by class-name strings, which links the header to its reason, batch,
 * serial-number and attachment lines. GetHeaderFields, GetFindColumns and GetIndexes each build a
 * new list on every call, and CreateUDOTable calls all three while it constructs the table. The
 * header's ComplaintNo is unique, and the reason and serial-number lines repeat it as the first
 * part of their own keys.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.Complaint
{
    [TableInstall]
    public partial class ComplaintTable : UDOManager
    {
        public ComplaintTable(IUIDIConnection connection) : base(connection)
        {

        }

        /// <summary>
        /// Assembles the definition in three steps: layouts first, then the authorization entry,
        /// then the table itself. The order matters because the report type and authorization
        /// objects take those two lists as arguments.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // Registers two report files under UI\Reports, one Polish and one English; only the
            // English entry passes true as the third argument.
            List<global::CylaLia.Core.DI.Setup.UDO.Model.DocumentLayoutInfo> documentLayouts = new List<DocumentLayoutInfo>()
            {
                new DocumentLayoutInfo("Reklamacja (ProcessForce)", @"UI\Reports\PF_Complaint_PL.rpt", false, SAPbouiCOM.BoLanguages.ln_Polish),
                new DocumentLayoutInfo("Complaint (ProcessForce)", @"UI\Reports\PF_Complaint_EN.rpt", true, SAPbouiCOM.BoLanguages.ln_English),
            };

            // Adds a single permission entry keyed by the inherited table name.
            // BoUPTOptions.bou_FullReadNone lets an administrator grant full, read-only or no
            // access, and the entry is tied to this object through UdoCode.
            List<DocumentAuthorizationInfo> documentAuthorization = new List<DocumentAuthorizationInfo>()
            {
               new DocumentAuthorizationInfo(TableName,"Complaint","DORBEFEN_COMPL",BoUPTOptions.bou_FullReadNone,2, new string[]{UdoCode}),
            };

            // The table type bott_Document makes this a document header, so the system supplies
            // DocEntry, DocNum and Series, which the find columns reference. ManageSeries draws
            // DocNum from numbering series, and CanCreateDefaultForm is off, so no generated form
            // is made. Closing and deleting are allowed, while cancelling, archiving and year
            // transfer are not. The registered name is the fixed word Complaint rather than the
            // table name.
            var pt = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, "Complaint", BoUTBTableType.bott_Document, GetIndexes())
            {
                RegisteredUDOCode = UdoCode,
                RegisteredUDOName = "Complaint",
                ArchiveTableName = ArchiveTableName,
                ManageSeries = BoYesNoEnum.tYES,
                CanArchive = BoYesNoEnum.tNO,
                CanCancel = BoYesNoEnum.tNO,
                CanClose = BoYesNoEnum.tYES,
                CanCreateDefaultForm = BoYesNoEnum.tNO,
                CanDelete = BoYesNoEnum.tYES,
                CanFind = BoYesNoEnum.tYES,
                CanLog = BoYesNoEnum.tYES,
                CanYearTransfer = BoYesNoEnum.tNO,
                ReportType = new ReportTypeUDO("ComplaintReportType", string.Empty, UdoCode, documentLayouts),
                Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorization)
            };


            return pt;
        }

        /// <summary>
        /// Names the children by class-name strings rather than type references, so the compiler
        /// will not catch a renamed class. They are appended in the order written.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new string[] {"ComplaintReasonsTable",
                                                      "ComplaintBatchesTable",
                                                      "ComplaintSerialNumbersTable",
                                                      "ComplaintAttachmentsTable"});
        }

        /// <summary>
        /// Each header field follows the same pattern: a new UDOTableField, then name, description,
        /// type and, for text and numeric fields, a length. SAP Business One stores each one with a
        /// U_ prefix, which is why the find columns use names such as U_ComplaintNo.
        /// </summary>
        List<IUDOField> GetHeaderFields()
        {
            var fields = new List<IUDOField>();

            IUDOField udoField = new UDOTableField();

            // Stores the complaint number as an integer of up to 11 digits; GetIndexes makes it
            // unique across all complaint headers.
            udoField.SetName("ComplaintNo");
            udoField.SetDescription("Complaint Number");
            udoField.SetType(BoFieldTypes.db_Numeric);
            udoField.SetEditSize(11);
            fields.Add(udoField);

			udoField = new UDOTableField();

            // ComplaintType, Status and TransType are two-character codes, so any value kept in
            // them must fit in two characters.
            udoField.SetName("ComplaintType");
            udoField.SetDescription("Complaint Type");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(2);
            fields.Add(udoField);

			udoField = new UDOTableField();

            // BpCode is text while BpContactCode is a number, so the contact is stored by numeric
            // code and its display name is kept separately in ConPerNam.
            udoField.SetName("BpCode");
            udoField.SetDescription("Business Partner Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(15);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("BpContactCode");
            udoField.SetDescription("Business Partner Contact Code");
            udoField.SetType(BoFieldTypes.db_Numeric);
            udoField.SetEditSize(11);
            fields.Add(udoField);

			udoField = new UDOTableField();

            // Warehouse codes here and in ActionWhsCode are limited to 8 characters.
            udoField.SetName("WhsCode");
            udoField.SetDescription("Warehouse Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(8);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("PrjCode");
            udoField.SetDescription("Project Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(20);
            fields.Add(udoField);

			udoField = new UDOTableField();

            udoField.SetName("Status");
            udoField.SetDescription("Status");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(2);
            fields.Add(udoField);

            // Date fields take no edit size; Created, Started, OnHold and Closed each store a
            // single date.
            udoField = new UDOTableField();
            udoField.SetName("Created");
            udoField.SetDescription("Created Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Started");
            udoField.SetDescription("Started Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("OnHold");
            udoField.SetDescription("On-Hold Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Closed");
            udoField.SetDescription("Closed Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

			// ItemCode allows 50 characters and RevCode 20, so longer codes cannot be stored.
			udoField = new UDOTableField();
            udoField.SetName("ItemCode");
            udoField.SetDescription("Item Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(50);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("RevCode");
            udoField.SetDescription("Revision Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(20);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("TransType");
            udoField.SetDescription("Transaction Type");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(2);
            fields.Add(udoField);

			// DocNo is text of 11 characters even though it holds a document number, so it is
			// compared and sorted as a string, not numerically.
			udoField = new UDOTableField();
            udoField.SetName("DocNo");
            udoField.SetDescription("Document Number");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(11);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("TransRemarks");
            udoField.SetDescription("Transaction Remarks");
            udoField.SetType(BoFieldTypes.db_Memo);
            fields.Add(udoField);

            // Quantity is a float with the quantity subtype, so it takes the system's quantity
            // precision instead of a fixed edit size.
            udoField = new UDOTableField();
            udoField.SetName("Quantity");
            udoField.SetDescription("Quantity");
            udoField.SetType(BoFieldTypes.db_Float);
            udoField.SetSubType(BoFldSubTypes.st_Quantity);
            fields.Add(udoField);

            // Request, Delivery, Received and Inspection are further single-date fields.
            udoField = new UDOTableField();
            udoField.SetName("Request");
            udoField.SetDescription("Request Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Delivery");
            udoField.SetDescription("Delivery Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Received");
            udoField.SetDescription("Received Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Inspection");
            udoField.SetDescription("Inspection Date");
            udoField.SetType(BoFieldTypes.db_Date);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("ActionWhsCode");
            udoField.SetDescription("Action Warehouse Code");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(8);
            fields.Add(udoField);

			// QualityTest and ProdRecall hold one character each, while QcTest between them allows
			// 20.
			udoField = new UDOTableField();
            udoField.SetName("QualityTest");
            udoField.SetDescription("Quality Test");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(1);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("QcTest");
            udoField.SetDescription("Quality Control Test");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(20);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("ProdRecall");
            udoField.SetDescription("Product Recall");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(1);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("ActionRemarks");
            udoField.SetDescription("Action Remarks");
            udoField.SetType(BoFieldTypes.db_Memo);
            fields.Add(udoField);

            // Notes sets st_None explicitly, which matches a memo with no subtype, such as
            // TransRemarks and ActionRemarks.
            udoField = new UDOTableField();
            udoField.SetName("Notes");
            udoField.SetDescription("Notes");
            udoField.SetType(BoFieldTypes.db_Memo);
            udoField.SetSubType(BoFldSubTypes.st_None);
            fields.Add(udoField);

			// Originator and Owner store numeric codes, and their names are kept alongside in
			// OriginNam and OwnerNam as 150-character text.
			udoField = new UDOTableField();
            udoField.SetName("Originator");
            udoField.SetDescription("Originator");
            udoField.SetType(BoFieldTypes.db_Numeric);
            udoField.SetEditSize(11);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("Owner");
            udoField.SetDescription("Owner");
            udoField.SetType(BoFieldTypes.db_Numeric);
            udoField.SetEditSize(11);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("OwnerNam");
            udoField.SetDescription("Owner Name");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(150);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("OriginNam");
            udoField.SetDescription("Originator Name");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(150);
            fields.Add(udoField);

			udoField = new UDOTableField();
            udoField.SetName("ConPerNam");
            udoField.SetDescription("Contact Person Name");
            udoField.SetType(BoFieldTypes.db_Alpha);
            udoField.SetEditSize(150);
            fields.Add(udoField);

            // Header and Footer are memo fields with no length set, placed last in the list.
            udoField = new UDOTableField();
            udoField.SetName("Header");
            udoField.SetDescription("Header");
            udoField.SetType(BoFieldTypes.db_Memo);
            fields.Add(udoField);

            udoField = new UDOTableField();
            udoField.SetName("Footer");
            udoField.SetDescription("Footer");
            udoField.SetType(BoFieldTypes.db_Memo);
            fields.Add(udoField);

            return fields;
        }

        /// <summary>
        /// Lists the columns offered when searching in Find mode, in display order: three system
        /// columns first, then user fields addressed by their U_-prefixed database names.
        /// </summary>
        List<IUDOFindColumn> GetFindColumns()
        {
            var columns = new List<IUDOFindColumn>();

            IUDOFindColumn column = new UDOFindColumn();

            // DocEntry, DocNum and Series are system columns of a document table, so they take no
            // U_ prefix.
            column.SetColumnAlias("DocEntry");
            column.SetColumnDescription("Document No.");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("DocNum");
            column.SetColumnDescription("Document No.");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("Series");
            column.SetColumnDescription("Series");
            columns.Add(column);

            column = new UDOFindColumn();

            // From here on, each alias must match a name in GetHeaderFields with U_ in front; an
            // alias without a matching header field has no column behind it.
            column.SetColumnAlias("U_ComplaintNo");
            column.SetColumnDescription("Complaint Number");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_ComplaintType");
            column.SetColumnDescription("Complaint Type");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_BpCode");
            column.SetColumnDescription("Busienss Partner Code");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_OwnerNam");
            column.SetColumnDescription("Owner Name");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_WhsCode");
            column.SetColumnDescription("Warehouse Code");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_PrjCode");
            column.SetColumnDescription("Project Code");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_Status");
            column.SetColumnDescription("Status");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_ItemCode");
            column.SetColumnDescription("Item Code");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_RevCode");
            column.SetColumnDescription("Revision Code");
            columns.Add(column);

            column = new UDOFindColumn();

            // Originator and Owner can be searched both by numeric code and by name, through
            // separate columns.
            column.SetColumnAlias("U_Originator");
            column.SetColumnDescription("Originator");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_Owner");
            column.SetColumnDescription("Owner");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_OriginNam");
            column.SetColumnDescription("Originator Name");
            columns.Add(column);

            column = new UDOFindColumn();

            column.SetColumnAlias("U_ConPerNam");
            column.SetColumnDescription("Contact Person Name");
            columns.Add(column);

            return columns;
        }

        /// <summary>
        /// Returns one unique index named Index on ComplaintNo, so no two headers may share a
        /// complaint number. For example, saving a second header with ComplaintNo 100 fails on the
        /// index.
        /// </summary>
        List<IUDOTableKey> GetIndexes()
        {
            var indexes = new List<IUDOTableKey>();

            indexes.Add(new UDOTableKey("Index", TableName, new[] { "ComplaintNo" }) { Unique = BoYesNoEnum.tYES });

            return indexes;
        }
    }
}
