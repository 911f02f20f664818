/*
 * Defines the database schema and registration settings for the Quality Control Test user-defined
 * object, a document-type table, and is picked up for installation through the TableInstall
 * attribute. The UDOManager base drives the work by calling CreateUDOTable for the header table
 * and SetChildTables for the names of the line tables. CreateUDOTable gathers three private
 * builders: GetHeaderFields for the columns, GetFindColumns for the search dialog, and GetIndexes
 * for the unique key. It also attaches report layouts chosen by database type, authorization
 * entries and behaviour flags. The names TableName, UdoCode, UdoDescription, TableDescription and
 * ArchiveTableName come from the base class or another part of this partial class.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControl.QualityControlTest
{
    [TableInstall]
    public partial class QualityControlTestTable : UDOManager
    {
        /// <summary>
        /// Only forwards the UI connection to UDOManager; this class keeps no state of its own
        /// beyond what the base holds.
        /// </summary>
        public QualityControlTestTable(IUIDIConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns a fully configured IUDOTable and does not install it. The caller registers it,
        /// so every property must be set here before the return. Any field named in GetFindColumns
        /// or GetIndexes must also exist in GetHeaderFields, because all three lists describe the
        /// same table.
        /// </summary>
        protected override IUDOTable CreateUDOTable()
        {
            // A single authorization entry is built, keyed by TableName and linked to UdoCode
            // through a one-element array. The literal identifier string and the number 2 are
            // passed through to DocumentAuthorizationInfo unchanged.
            List<DocumentAuthorizationInfo> documentAuthorizationInfos = new List<DocumentAuthorizationInfo>();
            documentAuthorizationInfos.Add(new DocumentAuthorizationInfo(TableName, "Quality Control Test", "DORBEFEN_QCONTR", BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode }));

            List<DocumentLayoutInfo> documentLayoutInfos = new List<DocumentLayoutInfo>();
            // Layout files differ by database engine, so the report set is chosen from
            // ConnectionHolder.DbType. Only the SQL value takes the first branch, and any other
            // value falls to the else branch with the HANA-named files.
            if (ConnectionHolder.DbType == CylaLia.Core.Connection.DatabaseType.SQL)
            {
                documentLayoutInfos.Add(new DocumentLayoutInfo("Certificate of Analysis (System)", "UI\\Reports\\PF_QCT_CEROFANALI_SQL_EN.rpt", false, BoLanguages.ln_English));
                documentLayoutInfos.Add(new DocumentLayoutInfo("Certificate of Conformity (System)", "UI\\Reports\\PF_QCT_CERTOFCONF_SQL_EN.rpt", false, BoLanguages.ln_English));
                // This is the only layout in the list passed true as the third argument. The same
                // true/false pattern is kept in both branches, so adding a layout to one branch
                // without the other makes the two engines differ.
                documentLayoutInfos.Add(new DocumentLayoutInfo("Quality Control Test (CylaLia S.A.)", "UI\\Reports\\PF_QCT_Layout_SQL_EN.rpt", true, BoLanguages.ln_English));
                // Unlike the first three layouts, this one points to the same file in both
                // branches, so it is not split by engine.
                documentLayoutInfos.Add(new DocumentLayoutInfo("Multiple Test Result (CylaLia S.A.)", "UI\\Reports\\PF_QCT_MultipleTestResult_EN.rpt", false, BoLanguages.ln_English));
            }
            else
            {
                documentLayoutInfos.Add(new DocumentLayoutInfo("Certificate of Analysis (System)", "UI\\Reports\\PF_QCT_CEROFANALI_HANA_EN.rpt", false, BoLanguages.ln_English));
                documentLayoutInfos.Add(new DocumentLayoutInfo("Certificate of Conformity (System)", "UI\\Reports\\PF_QCT_CERTOFCONF_HANA_EN.rpt", false, BoLanguages.ln_English));
                documentLayoutInfos.Add(new DocumentLayoutInfo("Quality Control Test (CylaLia S.A.)", "UI\\Reports\\PF_QCT_Layout_HANA_EN.rpt", true, BoLanguages.ln_English));
                documentLayoutInfos.Add(new DocumentLayoutInfo("Multiple Test Result (CylaLia S.A.)", "UI\\Reports\\PF_QCT_MultipleTestResult_EN.rpt", false, BoLanguages.ln_English));
            }

            // The header fields, find columns and indexes are each built once here and handed to
            // the constructor together with the bott_Document table type. That table type is what
            // gives the table the DocEntry, DocNum and Series columns used by GetFindColumns.
            IUDOTable UdoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_Document, GetIndexes());
            UdoTable.RegisteredUDOCode = UdoCode;
            UdoTable.RegisteredUDOName = UdoDescription;
            UdoTable.ArchiveTableName = ArchiveTableName;
            // Links the layouts gathered above to this UDO under the report type code
            // "QCTestType". The empty second argument is passed as given.
            UdoTable.ReportType = new ReportTypeUDO("QCTestType", "", UdoCode, documentLayoutInfos);
            // Series management, find and logging are switched on. Archive, cancel, close, default
            // form, delete and year transfer are all switched off, so records of this object can
            // only be added, found and updated through the UDO.
            UdoTable.ManageSeries = BoYesNoEnum.tYES;
            UdoTable.CanArchive = BoYesNoEnum.tNO;
            UdoTable.CanCancel = BoYesNoEnum.tNO;
            UdoTable.CanClose = BoYesNoEnum.tNO;
            UdoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            UdoTable.CanDelete = BoYesNoEnum.tNO;
            UdoTable.CanFind = BoYesNoEnum.tYES;
            UdoTable.CanLog = BoYesNoEnum.tYES;
            UdoTable.CanYearTransfer = BoYesNoEnum.tNO;
            // Wraps the single document authorization in a group entry with full, read-only and
            // none options. Any further documents in the same group would be appended to
            // documentAuthorizationInfos above.
            UdoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, documentAuthorizationInfos);
            return UdoTable;
        }

        /// <summary>
        /// The child tables are named as plain strings, so the names must match the child table
        /// class names exactly. A renamed class is not caught by the compiler and only fails when
        /// the base resolves the names.
        /// </summary>
        protected override void SetChildTables()
        {
            ChildTablesClasses.AddRange(new[]
            {
                "QualityControlTestTestResultsTable",
                "QualityControlTestBatchesTable",
                "QualityControlTestSerialNumbersTable",
                "QualityControlTestDefectsTable",
                "QualityControlTestResourcesTable",
                "QualityControlTestItemsTable",
                "QualityControlTestAttachmentsTable",
                "QualityControlTestItemPropertiesTable",
                "QualityControlTestMultipleTestResultsTable",
                "QualityControlTestTestResultsBusinessPartnerRelationsTable",
                "QualityControlTestItemPropertyBusinessPartnerRelationsTable"
            });
        }

        /// <summary>
        /// Builds the header columns in the order they are added. Every field follows the same
        /// pattern: create, set name, set description, set type, then edit size or subtype where
        /// needed, then add. Names are given without the U_ prefix, which appears only in the find
        /// column aliases.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            List<IUDOField> uDOFields = new List<IUDOField>();
            IUDOField TestProtocolNo = new UDOTableField();
            TestProtocolNo.SetName("TestProtocolNo");
            TestProtocolNo.SetDescription("Test Protocol Number");
            TestProtocolNo.SetType(BoFieldTypes.db_Alpha);
            // Alphanumeric fields need an explicit edit size, which is the maximum number of
            // characters stored. Here that is 20.
            TestProtocolNo.SetEditSize(20);
            uDOFields.Add(TestProtocolNo);
            IUDOField QcTestNo = new UDOTableField();
            QcTestNo.SetName("QcTestNo");
            QcTestNo.SetDescription("Quality Control Test Number");
            // Numeric reference fields such as QcTestNo, ComplaintNo, MnfOrder, SampleId, NcmrNo
            // and QcPoolNo all use edit size 11.
            QcTestNo.SetType(BoFieldTypes.db_Numeric);
            QcTestNo.SetEditSize(11);
            uDOFields.Add(QcTestNo);
            IUDOField Description = new UDOTableField();
            Description.SetName("Description");
            Description.SetDescription("Description");
            Description.SetType(BoFieldTypes.db_Alpha);
            Description.SetEditSize(100);
            uDOFields.Add(Description);
            IUDOField ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            ItemCode.SetEditSize(50);
            uDOFields.Add(ItemCode);
            IUDOField ItemName = new UDOTableField();
            ItemName.SetName("ItemName");
            ItemName.SetDescription("Item Name");
            ItemName.SetType(BoFieldTypes.db_Alpha);
            ItemName.SetEditSize(200);
            uDOFields.Add(ItemName);
            IUDOField ItemUoM = new UDOTableField();
            ItemUoM.SetName("ItemUoM");
            ItemUoM.SetDescription("Unit of Measure");
            ItemUoM.SetType(BoFieldTypes.db_Alpha);
            ItemUoM.SetEditSize(20);
            uDOFields.Add(ItemUoM);
            IUDOField RevCode = new UDOTableField();
            RevCode.SetName("RevCode");
            RevCode.SetDescription("Revision Code");
            RevCode.SetType(BoFieldTypes.db_Alpha);
            RevCode.SetEditSize(20);
            uDOFields.Add(RevCode);
            IUDOField WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse Code");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            // WhsCode is capped at 8 characters and BpCode further down at 15. Values longer than
            // these sizes cannot be stored in the columns.
            WhsCode.SetEditSize(8);
            uDOFields.Add(WhsCode);
            IUDOField BinCode = new UDOTableField();
            BinCode.SetName("BinCode");
            BinCode.SetDescription("Bin Code");
            BinCode.SetType(BoFieldTypes.db_Alpha);
            BinCode.SetEditSize(20);
            uDOFields.Add(BinCode);
            IUDOField ComplaintNo = new UDOTableField();
            ComplaintNo.SetName("ComplaintNo");
            ComplaintNo.SetDescription("Complaint Number");
            ComplaintNo.SetType(BoFieldTypes.db_Numeric);
            ComplaintNo.SetEditSize(11);
            uDOFields.Add(ComplaintNo);
            IUDOField PrjCode = new UDOTableField();
            PrjCode.SetName("PrjCode");
            PrjCode.SetDescription("Project Code");
            PrjCode.SetType(BoFieldTypes.db_Alpha);
            PrjCode.SetEditSize(20);
            uDOFields.Add(PrjCode);
            IUDOField InsCode = new UDOTableField();
            InsCode.SetName("InsCode");
            InsCode.SetDescription("Inspector Code");
            InsCode.SetType(BoFieldTypes.db_Alpha);
            InsCode.SetEditSize(20);
            uDOFields.Add(InsCode);
            IUDOField ElectronicSign = new UDOTableField();
            ElectronicSign.SetName("ElectronicSign");
            ElectronicSign.SetDescription("Electronic Signature");
            ElectronicSign.SetType(BoFieldTypes.db_Alpha);
            ElectronicSign.SetEditSize(50);
            uDOFields.Add(ElectronicSign);
            IUDOField Status = new UDOTableField();
            Status.SetName("Status");
            Status.SetDescription("Status");
            Status.SetType(BoFieldTypes.db_Alpha);
            // Status holds two-character codes, so its default "CR" just fits the size of 2. A
            // longer code would need a larger edit size here.
            Status.SetEditSize(2);
            Status.DefaultValue = "CR";
            uDOFields.Add(Status);
            IUDOField Created = new UDOTableField();
            Created.SetName("Created");
            Created.SetDescription("Created Date");
            // The lifecycle date fields (Created, Start, OnHold, WaitingNcmr, Closed and later
            // PassFailDate) are plain db_Date columns with no edit size and no default.
            Created.SetType(BoFieldTypes.db_Date);
            uDOFields.Add(Created);
            IUDOField Start = new UDOTableField();
            Start.SetName("Start");
            Start.SetDescription("Start Date");
            Start.SetType(BoFieldTypes.db_Date);
            uDOFields.Add(Start);
            IUDOField OnHold = new UDOTableField();
            OnHold.SetName("OnHold");
            OnHold.SetDescription("On-Hold Date");
            OnHold.SetType(BoFieldTypes.db_Date);
            uDOFields.Add(OnHold);
            IUDOField WaitingNcmr = new UDOTableField();
            WaitingNcmr.SetName("WaitingNcmr");
            WaitingNcmr.SetDescription("Waiting NCMR Date");
            WaitingNcmr.SetType(BoFieldTypes.db_Date);
            uDOFields.Add(WaitingNcmr);
            IUDOField Closed = new UDOTableField();
            Closed.SetName("Closed");
            Closed.SetDescription("Closed Date");
            Closed.SetType(BoFieldTypes.db_Date);
            uDOFields.Add(Closed);
            IUDOField TestStatus = new UDOTableField();
            TestStatus.SetName("TestStatus");
            TestStatus.SetDescription("Test Status");
            TestStatus.SetType(BoFieldTypes.db_Alpha);
            TestStatus.SetEditSize(2);
            // TestStatus is a separate two-character code from Status, with its own default "TD".
            // The two columns can change independently.
            TestStatus.DefaultValue = "TD";
            uDOFields.Add(TestStatus);
            IUDOField PassFailDate = new UDOTableField();
            PassFailDate.SetName("PassFailDate");
            PassFailDate.SetDescription("Pass/Fail Date");
            PassFailDate.SetType(BoFieldTypes.db_Date);
            uDOFields.Add(PassFailDate);
            IUDOField TransType = new UDOTableField();
            TransType.SetName("TransType");
            TransType.SetDescription("Transaction Type");
            TransType.SetType(BoFieldTypes.db_Alpha);
            // TransType and InvMove further down also use two-character codes with no default
            // value.
            TransType.SetEditSize(2);
            uDOFields.Add(TransType);
            IUDOField BpCode = new UDOTableField();
            BpCode.SetName("BpCode");
            BpCode.SetDescription("Business Partner Code");
            BpCode.SetType(BoFieldTypes.db_Alpha);
            BpCode.SetEditSize(15);
            uDOFields.Add(BpCode);
            IUDOField MnfOrder = new UDOTableField();
            MnfOrder.SetName("MnfOrder");
            MnfOrder.SetDescription("Manufacturing Order");
            MnfOrder.SetType(BoFieldTypes.db_Numeric);
            MnfOrder.SetEditSize(11);
            uDOFields.Add(MnfOrder);
            IUDOField MnfOprCode = new UDOTableField();
            MnfOprCode.SetName("MnfOprCode");
            MnfOprCode.SetDescription("Manufacturing Order: Operation");
            MnfOprCode.SetType(BoFieldTypes.db_Alpha);
            MnfOprCode.SetEditSize(20);
            uDOFields.Add(MnfOprCode);
            IUDOField SampleSize = new UDOTableField();
            SampleSize.SetName("SampleSize");
            SampleSize.SetDescription("Sample Size");
            // Quantities use db_Float with the st_Quantity subtype and no edit size, because the
            // subtype, not an edit size, shapes the stored decimal value. PassedQty and DefectQty
            // use the same setup.
            SampleSize.SetType(BoFieldTypes.db_Float);
            SampleSize.SetSubType(BoFldSubTypes.st_Quantity);
            uDOFields.Add(SampleSize);
            IUDOField SampleId = new UDOTableField();
            SampleId.SetName("SampleId");
            SampleId.SetDescription("Sample Id");
            SampleId.SetType(BoFieldTypes.db_Numeric);
            SampleId.SetEditSize(11);
            uDOFields.Add(SampleId);
            IUDOField UoM = new UDOTableField();
            UoM.SetName("UoM");
            UoM.SetDescription("Unit of Measure");
            UoM.SetType(BoFieldTypes.db_Alpha);
            UoM.SetEditSize(20);
            uDOFields.Add(UoM);
            IUDOField PassedQty = new UDOTableField();
            PassedQty.SetName("PassedQty");
            PassedQty.SetDescription("Passed Quantity");
            PassedQty.SetType(BoFieldTypes.db_Float);
            PassedQty.SetSubType(BoFldSubTypes.st_Quantity);
            uDOFields.Add(PassedQty);
            IUDOField DefectQty = new UDOTableField();
            DefectQty.SetName("DefectQty");
            DefectQty.SetDescription("Defect Quantity");
            DefectQty.SetType(BoFieldTypes.db_Float);
            DefectQty.SetSubType(BoFldSubTypes.st_Quantity);
            uDOFields.Add(DefectQty);
            IUDOField InvMove = new UDOTableField();
            InvMove.SetName("InvMove");
            InvMove.SetDescription("Inventory Movements");
            InvMove.SetType(BoFieldTypes.db_Alpha);
            InvMove.SetEditSize(2);
            uDOFields.Add(InvMove);
            IUDOField Ncmr = new UDOTableField();
            Ncmr.SetName("Ncmr");
            Ncmr.SetDescription("NCMR");
            Ncmr.SetType(BoFieldTypes.db_Alpha);
            // A one-character column works as a single-letter flag. Ncmr, RefersTo, AutoCreate,
            // CreateQCTestPool, ParamsFromQPlan, AcReObligatory and LinkSNsBatchesAuto all follow
            // this shape, and none has a default.
            Ncmr.SetEditSize(1);
            uDOFields.Add(Ncmr);
            IUDOField NcmrInsCode = new UDOTableField();
            NcmrInsCode.SetName("NcmrInsCode");
            NcmrInsCode.SetDescription("NCMR Inspector Code");
            NcmrInsCode.SetType(BoFieldTypes.db_Alpha);
            NcmrInsCode.SetEditSize(20);
            uDOFields.Add(NcmrInsCode);
            IUDOField NcmrNo = new UDOTableField();
            NcmrNo.SetName("NcmrNo");
            NcmrNo.SetDescription("NCMR Number");
            NcmrNo.SetType(BoFieldTypes.db_Numeric);
            NcmrNo.SetEditSize(11);
            uDOFields.Add(NcmrNo);
            IUDOField Remarks = new UDOTableField();
            Remarks.SetName("Remarks");
            Remarks.SetDescription("Remarks");
            // Memo columns (Remarks, Header, Footer, Instructions) take no edit size because they
            // hold free-length text.
            Remarks.SetType(BoFieldTypes.db_Memo);
            uDOFields.Add(Remarks);
            IUDOField Header = new UDOTableField();
            Header.SetName("Header");
            Header.SetDescription("Header");
            Header.SetType(BoFieldTypes.db_Memo);
            uDOFields.Add(Header);
            IUDOField Footer = new UDOTableField();
            Footer.SetName("Footer");
            Footer.SetDescription("Footer");
            Footer.SetType(BoFieldTypes.db_Memo);
            uDOFields.Add(Footer);
            IUDOField Origin = new UDOTableField();
            Origin.SetName("Origin");
            Origin.SetDescription("Origin Code");
            Origin.SetType(BoFieldTypes.db_Alpha);
            // The default "MAN" has three characters and fits within the edit size of 5. Setting
            // the default before the size here has no effect on the result.
            Origin.DefaultValue = "MAN";
            Origin.SetEditSize(5);
            uDOFields.Add(Origin);
            IUDOField Instructions = new UDOTableField();
            Instructions.SetName("Instructions");
            Instructions.SetDescription("Instructions");
            Instructions.SetType(BoFieldTypes.db_Memo);
            // Instructions sets st_None explicitly, so it is a plain memo with no special subtype,
            // the same as the other memo fields that leave the subtype unset.
            Instructions.SetSubType(BoFldSubTypes.st_None);
            uDOFields.Add(Instructions);
            IUDOField NumberOfSamples = new UDOTableField();
            NumberOfSamples.SetName("NumberOfSamples");
            NumberOfSamples.SetDescription("Transaction Number of Samples");
            // NumberOfSamples, AcceptanceNumber and RejectionNumber pair db_Numeric with
            // st_Quantity and set no edit size. This differs from the float quantities above, so
            // these three columns hold whole numbers.
            NumberOfSamples.SetType(BoFieldTypes.db_Numeric);
            NumberOfSamples.SetSubType(BoFldSubTypes.st_Quantity);
            uDOFields.Add(NumberOfSamples);
            IUDOField AcceptanceNumber = new UDOTableField();
            AcceptanceNumber.SetName("AcceptanceNumber");
            AcceptanceNumber.SetDescription("Transaction Acceptance Number (Ac)");
            AcceptanceNumber.SetType(BoFieldTypes.db_Numeric);
            AcceptanceNumber.SetSubType(BoFldSubTypes.st_Quantity);
            uDOFields.Add(AcceptanceNumber);
            IUDOField RejectionNumber = new UDOTableField();
            RejectionNumber.SetName("RejectionNumber");
            RejectionNumber.SetDescription("Transaction Rejection Number (Re)");
            RejectionNumber.SetType(BoFieldTypes.db_Numeric);
            RejectionNumber.SetSubType(BoFldSubTypes.st_Quantity);
            uDOFields.Add(RejectionNumber);
            IUDOField RefersTo = new UDOTableField();
            RefersTo.SetName("RefersTo");
            RefersTo.SetDescription("Transaction Refers To");
            RefersTo.SetType(BoFieldTypes.db_Alpha);
            RefersTo.SetEditSize(1);
            uDOFields.Add(RefersTo);
            IUDOField AutoCreate = new UDOTableField();
            AutoCreate.SetName("AutoCreate");
            AutoCreate.SetDescription("Transaction Auto Create");
            AutoCreate.SetType(BoFieldTypes.db_Alpha);
            AutoCreate.SetEditSize(1);
            uDOFields.Add(AutoCreate);
            IUDOField CreateQCTestPool = new UDOTableField();
            CreateQCTestPool.SetName("CreateQCTestPool");
            CreateQCTestPool.SetDescription("Transaction Create Pool");
            CreateQCTestPool.SetType(BoFieldTypes.db_Alpha);
            CreateQCTestPool.SetEditSize(1);
            uDOFields.Add(CreateQCTestPool);
            IUDOField ParamsFromQPlan = new UDOTableField();
            ParamsFromQPlan.SetName("ParamsFromQPlan");
            ParamsFromQPlan.SetDescription("Parameters From QPlan");
            ParamsFromQPlan.SetType(BoFieldTypes.db_Alpha);
            ParamsFromQPlan.SetEditSize(1);
            uDOFields.Add(ParamsFromQPlan);
            IUDOField AcReObligatory = new UDOTableField();
            AcReObligatory.SetName("AcReObligatory");
            AcReObligatory.SetDescription("Transaction Ac, Re Obligatory");
            AcReObligatory.SetType(BoFieldTypes.db_Alpha);
            AcReObligatory.SetEditSize(1);
            uDOFields.Add(AcReObligatory);
            IUDOField QcPoolNo = new UDOTableField();
            QcPoolNo.SetName("QcPoolNo");
            QcPoolNo.SetDescription("QC Pool Number");
            QcPoolNo.SetType(BoFieldTypes.db_Numeric);
            QcPoolNo.SetEditSize(11);
            uDOFields.Add(QcPoolNo);
            IUDOField LinkSNsBatchesAuto = new UDOTableField();
            LinkSNsBatchesAuto.SetName("LinkSNsBatchesAuto");
            LinkSNsBatchesAuto.SetDescription("Link Serial Nos or Batches Automatically");
            LinkSNsBatchesAuto.SetType(BoFieldTypes.db_Alpha);
            LinkSNsBatchesAuto.SetEditSize(1);
            uDOFields.Add(LinkSNsBatchesAuto);
            return uDOFields;
        }

        /// <summary>
        /// Lists the columns shown in the UDO find dialog, in display order. System columns of a
        /// document table keep their plain names (DocEntry, DocNum, Series), while user fields need
        /// the U_ prefix in front of the name used in GetHeaderFields.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            List<IUDOFindColumn> uDOFindColumns = new List<IUDOFindColumn>();
            IUDOFindColumn DocEntry = new UDOFindColumn();
            DocEntry.SetColumnAlias("DocEntry");
            DocEntry.SetColumnDescription("Document No.");
            uDOFindColumns.Add(DocEntry);
            IUDOFindColumn DocNum = new UDOFindColumn();
            DocNum.SetColumnAlias("DocNum");
            DocNum.SetColumnDescription("Document No.");
            uDOFindColumns.Add(DocNum);
            IUDOFindColumn Series = new UDOFindColumn();
            Series.SetColumnAlias("Series");
            Series.SetColumnDescription("Series");
            uDOFindColumns.Add(Series);
            IUDOFindColumn TestProtocolNo = new UDOFindColumn();
            // Each alias here must be "U_" plus a name added in GetHeaderFields. For example,
            // TestProtocolNo becomes U_TestProtocolNo, and a mismatch points the dialog at a
            // column that does not exist.
            TestProtocolNo.SetColumnAlias("U_TestProtocolNo");
            TestProtocolNo.SetColumnDescription("Test Protocol Number");
            uDOFindColumns.Add(TestProtocolNo);
            IUDOFindColumn Description = new UDOFindColumn();
            Description.SetColumnAlias("U_Description");
            Description.SetColumnDescription("Description");
            uDOFindColumns.Add(Description);
            IUDOFindColumn ItemCode = new UDOFindColumn();
            ItemCode.SetColumnAlias("U_ItemCode");
            ItemCode.SetColumnDescription("Item Code");
            uDOFindColumns.Add(ItemCode);
            IUDOFindColumn ItemName = new UDOFindColumn();
            ItemName.SetColumnAlias("U_ItemName");
            ItemName.SetColumnDescription("Item Name");
            uDOFindColumns.Add(ItemName);
            IUDOFindColumn ItemUoM = new UDOFindColumn();
            ItemUoM.SetColumnAlias("U_ItemUoM");
            ItemUoM.SetColumnDescription("Unit of Measure");
            uDOFindColumns.Add(ItemUoM);
            IUDOFindColumn RevCode = new UDOFindColumn();
            RevCode.SetColumnAlias("U_RevCode");
            RevCode.SetColumnDescription("Revision Code");
            uDOFindColumns.Add(RevCode);
            IUDOFindColumn WhsCode = new UDOFindColumn();
            WhsCode.SetColumnAlias("U_WhsCode");
            WhsCode.SetColumnDescription("Warehouse Code");
            uDOFindColumns.Add(WhsCode);
            IUDOFindColumn ComplaintNo = new UDOFindColumn();
            ComplaintNo.SetColumnAlias("U_ComplaintNo");
            ComplaintNo.SetColumnDescription("Complaint Number");
            uDOFindColumns.Add(ComplaintNo);
            IUDOFindColumn PrjCode = new UDOFindColumn();
            PrjCode.SetColumnAlias("U_PrjCode");
            PrjCode.SetColumnDescription("Project Code");
            uDOFindColumns.Add(PrjCode);
            IUDOFindColumn InsCode = new UDOFindColumn();
            InsCode.SetColumnAlias("U_InsCode");
            InsCode.SetColumnDescription("Inspector Code");
            uDOFindColumns.Add(InsCode);
            IUDOFindColumn Status = new UDOFindColumn();
            Status.SetColumnAlias("U_Status");
            Status.SetColumnDescription("Status");
            uDOFindColumns.Add(Status);
            IUDOFindColumn TestStatus = new UDOFindColumn();
            TestStatus.SetColumnAlias("U_TestStatus");
            TestStatus.SetColumnDescription("Test Status");
            uDOFindColumns.Add(TestStatus);
            IUDOFindColumn Origin = new UDOFindColumn();
            Origin.SetColumnAlias("U_Origin");
            Origin.SetColumnDescription("Origin");
            uDOFindColumns.Add(Origin);
            return uDOFindColumns;
        }

        /// <summary>
        /// Returns the table keys. There is a single key, and it is built from header field names
        /// without the U_ prefix.
        /// </summary>
        private List<IUDOTableKey> GetIndexes()
        {
            List<IUDOTableKey> uDOTableKeys = new List<IUDOTableKey>();
            // A composite key over QcTestNo and NcmrNo, so uniqueness holds for the pair and not
            // for each column alone. For example, rows (5, 1) and (5, 2) can coexist, but a second
            // row (5, 1) is rejected.
            UDOTableKey Index = new UDOTableKey("Index", TableName, new[] { "QcTestNo", "NcmrNo" });
            // Setting Unique to tYES makes the database enforce the pair rule above. With tNO the
            // key would be only a non-unique lookup index.
            Index.Unique = BoYesNoEnum.tYES;
            uDOTableKeys.Add(Index);
            return uDOTableKeys;
        }
    }
}
