/*
 * Defines a document-type user-defined object for the quality control test pool, with 37 header
 * fields, ten find columns and one authorization entry. CreateUDOTable builds the UDOTable from
 * GetHeaderFields and GetFindColumns, with no key list, and then sets its flags. Unlike the test
 * protocol group, it manages numbering series and can be closed. It registers under UdoCode and
 * UdoDescription rather than ObjectCode and TableName. SetChildTables adds nothing, so every field
 * sits on the header.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Setup.UDO.Model;
using SAPbobsCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Database.Tables.QualityControlTestPool
{
    [TableInstall]
    public partial class QualityControlTestPoolTable : UDOManager
    {
        public QualityControlTestPoolTable(IUIDIConnection connection) : base(connection)
        {
        }

        protected override IUDOTable CreateUDOTable()
        {
            // The single permission entry sits under DORBEFEN_QCONTR and lists UdoCode, the same
            // code registered for the object below.
            var authorizationsList = new List<DocumentAuthorizationInfo>();
            authorizationsList.Add(new DocumentAuthorizationInfo(TableName, "Quality Control Test Pool", "DORBEFEN_QCONTR", BoUPTOptions.bou_FullReadNone, 2, new string[] { UdoCode }));

            
            // The document table type gives the table the DocEntry, DocNum and Series system
            // columns used as the first find columns. Unlike the test protocol group table, no key
            // list is passed here.
            var udoTable = new UDOTable(GetHeaderFields(), GetFindColumns(), TableName, TableDescription, BoUTBTableType.bott_Document);

            udoTable.RegisteredUDOCode = UdoCode;
            // The registered name comes from UdoDescription, whereas the test protocol group table
            // registers under its TableName.
            udoTable.RegisteredUDOName = UdoDescription;
            udoTable.ArchiveTableName = ArchiveTableName;
            // Series management lets DocNum be drawn from a numbering series, which is why Series
            // is offered among the find columns.
            udoTable.ManageSeries = BoYesNoEnum.tYES;
            udoTable.CanArchive = BoYesNoEnum.tNO;
            udoTable.CanCancel = BoYesNoEnum.tNO;
            // Close is enabled for pool documents, while cancel and archive stay off and no
            // default form is generated.
            udoTable.CanClose = BoYesNoEnum.tYES;
            udoTable.CanCreateDefaultForm = BoYesNoEnum.tNO;
            udoTable.CanDelete = BoYesNoEnum.tYES;
            udoTable.CanFind = BoYesNoEnum.tYES;
            udoTable.CanLog = BoYesNoEnum.tYES;
            udoTable.CanYearTransfer = BoYesNoEnum.tNO;
            udoTable.Authorizations = new AuthorizationUDO("CT_ProcessForce", "Process Force", BoUPTOptions.bou_FullReadNone, authorizationsList);
            return udoTable;
        }

        protected override void SetChildTables()
        {
        }

        /// <summary>
        /// Builds the header fields in the order they are added to the list. Names carry no U_
        /// prefix; SAP Business One adds it, so GetFindColumns refers to them as U_TestProtocolNo
        /// and so on.
        /// </summary>
        private List<IUDOField> GetHeaderFields()
        {
            var list = new List<IUDOField>();

            var TestProtocolNo = new UDOTableField();
            TestProtocolNo.SetName("TestProtocolNo");
            TestProtocolNo.SetDescription("Test Protocol Number");
            TestProtocolNo.SetType(BoFieldTypes.db_Alpha);
            TestProtocolNo.SetEditSize(20);
            list.Add(TestProtocolNo);

            var QcTestPoolNo = new UDOTableField();
            QcTestPoolNo.SetName("QcTestPoolNo");
            QcTestPoolNo.SetDescription("Quality Control Test Pool Number");
            // A numeric field with edit size 11 holds a whole number. ComplaintNo and MnfOrder
            // below use the same type and size.
            QcTestPoolNo.SetType(BoFieldTypes.db_Numeric);
            QcTestPoolNo.SetEditSize(11);
            list.Add(QcTestPoolNo);

            var Description = new UDOTableField();
            Description.SetName("Description");
            Description.SetDescription("Description");
            Description.SetType(BoFieldTypes.db_Alpha);
            Description.SetEditSize(100);
            list.Add(Description);

            var ItemCode = new UDOTableField();
            ItemCode.SetName("ItemCode");
            ItemCode.SetDescription("Item Code");
            ItemCode.SetType(BoFieldTypes.db_Alpha);
            // The size of 50 matches the width of item codes in SAP Business One, so any item code
            // fits.
            ItemCode.SetEditSize(50);
            list.Add(ItemCode);

            var RevCode = new UDOTableField();
            RevCode.SetName("RevCode");
            RevCode.SetDescription("Revision Code");
            RevCode.SetType(BoFieldTypes.db_Alpha);
            RevCode.SetEditSize(20);
            list.Add(RevCode);

            var WhsCode = new UDOTableField();
            WhsCode.SetName("WhsCode");
            WhsCode.SetDescription("Warehouse Code");
            WhsCode.SetType(BoFieldTypes.db_Alpha);
            // The size of 8 matches the width of warehouse codes in SAP Business One.
            WhsCode.SetEditSize(8);
            list.Add(WhsCode);

            var BinCode = new UDOTableField();
            BinCode.SetName("BinCode");
            BinCode.SetDescription("Bin Code");
            BinCode.SetType(BoFieldTypes.db_Alpha);
            BinCode.SetEditSize(20);
            list.Add(BinCode);

            var ComplaintNo = new UDOTableField();
            ComplaintNo.SetName("ComplaintNo");
            ComplaintNo.SetDescription("Complaint Number");
            ComplaintNo.SetType(BoFieldTypes.db_Numeric);
            ComplaintNo.SetEditSize(11);
            list.Add(ComplaintNo);

            var PrjCode = new UDOTableField();
            PrjCode.SetName("PrjCode");
            PrjCode.SetDescription("Project Code");
            PrjCode.SetType(BoFieldTypes.db_Alpha);
            PrjCode.SetEditSize(20);
            list.Add(PrjCode);

            var InsCode = new UDOTableField();
            InsCode.SetName("InsCode");
            InsCode.SetDescription("Inspector Code");
            InsCode.SetType(BoFieldTypes.db_Alpha);
            InsCode.SetEditSize(20);
            list.Add(InsCode);

            var ElectronicSign = new UDOTableField();
            ElectronicSign.SetName("ElectronicSign");
            ElectronicSign.SetDescription("Electronic Signature");
            ElectronicSign.SetType(BoFieldTypes.db_Alpha);
            ElectronicSign.SetEditSize(50);
            list.Add(ElectronicSign);

            var Status = new UDOTableField();
            Status.SetName("Status");
            Status.SetDescription("Status");
            Status.SetType(BoFieldTypes.db_Alpha);
            Status.SetEditSize(2);
            // A new record gets status CR unless another value is supplied. The size of 2 allows
            // only two-character status codes.
            Status.DefaultValue = "CR";
            list.Add(Status);

            var Created = new UDOTableField();
            Created.SetName("Created");
            Created.SetDescription("Created Date");
            // Date fields take no edit size and have no default, so each date stays empty until a
            // value is written. The same holds for Start, OnHold, WaitingNcmr, Closed and
            // PassFailDate.
            Created.SetType(BoFieldTypes.db_Date);
            list.Add(Created);

            var Start = new UDOTableField();
            Start.SetName("Start");
            Start.SetDescription("Start Date");
            Start.SetType(BoFieldTypes.db_Date);
            list.Add(Start);

            var OnHold = new UDOTableField();
            OnHold.SetName("OnHold");
            OnHold.SetDescription("On-Hold Date");
            OnHold.SetType(BoFieldTypes.db_Date);
            list.Add(OnHold);

            var WaitingNcmr = new UDOTableField();
            WaitingNcmr.SetName("WaitingNcmr");
            WaitingNcmr.SetDescription("Waiting NCMR Date");
            WaitingNcmr.SetType(BoFieldTypes.db_Date);
            list.Add(WaitingNcmr);

            var Closed = new UDOTableField();
            Closed.SetName("Closed");
            Closed.SetDescription("Closed Date");
            Closed.SetType(BoFieldTypes.db_Date);
            list.Add(Closed);

            var TestStatus = new UDOTableField();
            TestStatus.SetName("TestStatus");
            TestStatus.SetDescription("Test Status");
            TestStatus.SetType(BoFieldTypes.db_Alpha);
            TestStatus.SetEditSize(2);
            // Test status is kept apart from Status above and starts as TD by default, again with
            // room for two characters only.
            TestStatus.DefaultValue = "TD";
            list.Add(TestStatus);

            var PassFailDate = new UDOTableField();
            PassFailDate.SetName("PassFailDate");
            PassFailDate.SetDescription("Pass/Fail Date");
            PassFailDate.SetType(BoFieldTypes.db_Date);
            list.Add(PassFailDate);

            var TransType = new UDOTableField();
            TransType.SetName("TransType");
            TransType.SetDescription("Transaction Type");
            TransType.SetType(BoFieldTypes.db_Alpha);
            TransType.SetEditSize(2);
            list.Add(TransType);

            var BpCode = new UDOTableField();
            BpCode.SetName("BpCode");
            BpCode.SetDescription("Business Partner Code");
            BpCode.SetType(BoFieldTypes.db_Alpha);
            // The size of 15 matches the width of business partner codes in SAP Business One.
            BpCode.SetEditSize(15);
            list.Add(BpCode);

            var MnfOrder = new UDOTableField();
            MnfOrder.SetName("MnfOrder");
            MnfOrder.SetDescription("Manufacturing Order");
            MnfOrder.SetType(BoFieldTypes.db_Numeric);
            MnfOrder.SetEditSize(11);
            list.Add(MnfOrder);

            var MnfOprCode = new UDOTableField();
            MnfOprCode.SetName("MnfOprCode");
            MnfOprCode.SetDescription("Manufacturing Order: Operation");
            MnfOprCode.SetType(BoFieldTypes.db_Alpha);
            MnfOprCode.SetEditSize(20);
            list.Add(MnfOprCode);

            var SampleSize = new UDOTableField();
            SampleSize.SetName("SampleSize");
            SampleSize.SetDescription("Sample Size");
            SampleSize.SetType(BoFieldTypes.db_Float);
            // A float with the quantity subtype stores decimal sample sizes, rounded to the
            // quantity precision set for the company.
            SampleSize.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(SampleSize);

            var BatchNumber = new UDOTableField();
            BatchNumber.SetName("BatchNumber");
            BatchNumber.SetDescription("Batch number");
            BatchNumber.SetType(BoFieldTypes.db_Alpha);
            // Batch and lot numbers each allow 36 characters.
            BatchNumber.SetEditSize(36);
            list.Add(BatchNumber);

            var LotNumber = new UDOTableField();
            LotNumber.SetName("LotNumber");
            LotNumber.SetDescription("Lot number");
            LotNumber.SetType(BoFieldTypes.db_Alpha);
            LotNumber.SetEditSize(36);
            list.Add(LotNumber);

            var ParamsFromQPlan = new UDOTableField();
            ParamsFromQPlan.SetName("ParamsFromQPlan");
            ParamsFromQPlan.SetDescription("Parameters From QPlan");
            ParamsFromQPlan.SetType(BoFieldTypes.db_Alpha);
            // Size 1 holds a single-character value. LetterCode, AcReObligatory and RefersTo use
            // the same width.
            ParamsFromQPlan.SetEditSize(1);
            list.Add(ParamsFromQPlan);

            var QualityPlanCode = new UDOTableField();
            QualityPlanCode.SetName("QualityPlanCode");
            QualityPlanCode.SetDescription("Quality Plan Code");
            QualityPlanCode.SetType(BoFieldTypes.db_Alpha);
            QualityPlanCode.SetEditSize(50);
            list.Add(QualityPlanCode);

            var LetterCode = new UDOTableField();
            LetterCode.SetName("LetterCode");
            LetterCode.SetDescription("Letter Code");
            LetterCode.SetType(BoFieldTypes.db_Alpha);
            LetterCode.SetEditSize(1);
            list.Add(LetterCode);

            var NumberOfSamples = new UDOTableField();
            NumberOfSamples.SetName("NumberOfSamples");
            NumberOfSamples.SetDescription("Number of Samples");
            // A numeric type with the quantity subtype is used here and for the Ac and Re numbers
            // below, whereas SampleSize is a float.
            NumberOfSamples.SetType(BoFieldTypes.db_Numeric);
            NumberOfSamples.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(NumberOfSamples);

            var AcReObligatory = new UDOTableField();
            AcReObligatory.SetName("AcReObligatory");
            AcReObligatory.SetDescription("Ac, Re Obligatory");
            AcReObligatory.SetType(BoFieldTypes.db_Alpha);
            AcReObligatory.SetEditSize(1);
            list.Add(AcReObligatory);


            var AcceptanceNumberReq = new UDOTableField();
            AcceptanceNumberReq.SetName("AcceptanceNumberReq");
            AcceptanceNumberReq.SetDescription("Acceptance Number (Ac) required");
            AcceptanceNumberReq.SetType(BoFieldTypes.db_Numeric);
            AcceptanceNumberReq.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(AcceptanceNumberReq);

            var RejectionNumberReq = new UDOTableField();
            RejectionNumberReq.SetName("RejectionNumberReq");
            RejectionNumberReq.SetDescription("Rejection Number (Re) required");
            RejectionNumberReq.SetType(BoFieldTypes.db_Numeric);
            RejectionNumberReq.SetSubType(BoFldSubTypes.st_Quantity);
            list.Add(RejectionNumberReq);

            var RefersTo = new UDOTableField();
            RefersTo.SetName("RefersTo");
            RefersTo.SetDescription("Transaction Refers To");
            RefersTo.SetType(BoFieldTypes.db_Alpha);
            RefersTo.SetEditSize(1);
            list.Add(RefersTo);

            var Header = new UDOTableField();
            Header.SetName("Header");
            Header.SetDescription("Header");
            // Header and Footer are memo fields, so no edit size is set for them.
            Header.SetType(BoFieldTypes.db_Memo);
            list.Add(Header);

            var Footer = new UDOTableField();
            Footer.SetName("Footer");
            Footer.SetDescription("Footer");
            Footer.SetType(BoFieldTypes.db_Memo);
            list.Add(Footer);

            var Origin = new UDOTableField();
            Origin.SetName("Origin");
            Origin.SetDescription("Origin Code");
            Origin.SetType(BoFieldTypes.db_Alpha);
            // Origin defaults to MAN. The default is set before the edit size, but both are in
            // place before the field is added, so the order does not matter.
            Origin.DefaultValue = "MAN";
            Origin.SetEditSize(5);
            list.Add(Origin);


            return list;
        }

        /// <summary>
        /// Lists the columns shown in a find search: the three system document columns followed by
        /// seven user fields with the U_ prefix. Fields left out here, such as the warehouse, dates
        /// or batch, are not shown as find columns.
        /// </summary>
        private List<IUDOFindColumn> GetFindColumns()
        {
            var list = new List<IUDOFindColumn>();

            var DocEntry = new UDOFindColumn();
            DocEntry.SetColumnAlias("DocEntry");
            DocEntry.SetColumnDescription("Document No.");
            list.Add(DocEntry);

            var DocNum = new UDOFindColumn();
            DocNum.SetColumnAlias("DocNum");
            // DocNum shares the description "Document No." with DocEntry, so the two columns show
            // the same label.
            DocNum.SetColumnDescription("Document No.");
            list.Add(DocNum);

            var Series = new UDOFindColumn();
            Series.SetColumnAlias("Series");
            Series.SetColumnDescription("Series");
            list.Add(Series);

            var TestProtocolNo = new UDOFindColumn();
            TestProtocolNo.SetColumnAlias("U_TestProtocolNo");
            TestProtocolNo.SetColumnDescription("Test Protocol Number");
            list.Add(TestProtocolNo);

            var Description = new UDOFindColumn();
            Description.SetColumnAlias("U_Description");
            Description.SetColumnDescription("Description");
            list.Add(Description);

            var ItemCode = new UDOFindColumn();
            ItemCode.SetColumnAlias("U_ItemCode");
            ItemCode.SetColumnDescription("Item Code");
            list.Add(ItemCode);

            var RevCode = new UDOFindColumn();
            RevCode.SetColumnAlias("U_RevCode");
            RevCode.SetColumnDescription("Revision Code");
            list.Add(RevCode);

            var Status = new UDOFindColumn();
            Status.SetColumnAlias("U_Status");
            Status.SetColumnDescription("Status");
            list.Add(Status);

            var TestStatus = new UDOFindColumn();
            TestStatus.SetColumnAlias("U_TestStatus");
            TestStatus.SetColumnDescription("Test Status");
            list.Add(TestStatus);

            // Origin is the last find column and shows the MAN default for records created without
            // another origin code.
            var Origin = new UDOFindColumn();
            Origin.SetColumnAlias("U_Origin");
            Origin.SetColumnDescription("Origin");
            list.Add(Origin);


            return list;
        }
    }
}
