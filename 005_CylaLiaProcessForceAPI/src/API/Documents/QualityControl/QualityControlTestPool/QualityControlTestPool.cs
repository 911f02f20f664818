using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Generators;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    /// <summary>
    /// Quality control test pool (UDO DORBEFEN_QCPool, document table DORBEFEN_OQCP): the header of
    /// a pool of samples tested together under one test protocol.
    /// </summary>
    public interface IQualityControlTestPool : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        string U_TestProtocolNo { get; set; }
        int U_QcTestPoolNo { get; set; }
        string U_Description { get; set; }
        string U_ItemCode { get; set; }
        string U_RevCode { get; set; }
        string U_WhsCode { get; set; }
        string U_BinCode { get; set; }
        int U_ComplaintNo { get; set; }
        string U_PrjCode { get; set; }
        string U_InsCode { get; set; }
        string U_ElectronicSign { get; set; }
        string U_Status { get; set; }
        DateTime? U_Created { get; set; }
        DateTime? U_Start { get; set; }
        DateTime? U_OnHold { get; set; }
        DateTime? U_WaitingNcmr { get; set; }
        DateTime? U_Closed { get; set; }
        string U_TestStatus { get; set; }
        DateTime? U_PassFailDate { get; set; }
        string U_TransType { get; set; }
        string U_BpCode { get; set; }
        int U_MnfOrder { get; set; }
        string U_MnfOprCode { get; set; }
        double U_SampleSize { get; set; }
        string U_BatchNumber { get; set; }
        string U_LotNumber { get; set; }
        YesNoType? U_ParamsFromQPlan { get; set; }
        string U_QualityPlanCode { get; set; }
        string U_LetterCode { get; set; }
        int U_NumberOfSamples { get; set; }
        string U_AcReObligatory { get; set; }
        int U_AcceptanceNumberReq { get; set; }
        int U_RejectionNumberReq { get; set; }
        string U_RefersTo { get; set; }
        string U_Header { get; set; }
        string U_Footer { get; set; }
        string U_Origin { get; set; }
        string DS_ManufacturingSeries { get; set; }
        string DS_ManufacturingDocNum { get; set; }
        string DS_ManufacturingOperationName { get; set; }
        string DS_ManufacturingOperationTableCode { get; set; }
        string DS_ManufacturingOperationStatus { get; set; }
        string DS_InspectorTableCode { get; set; }
        string DS_ComplaintSeries { get; set; }
        string DS_ComplaintNo { get; set; }
        string DS_ComplaintDocNo { get; set; }
        /// <summary>The complaint's key, kept as text: the complaint list hands it as a number, the complaint screen as text.</summary>
        object DS_ComplaintDocEntry { get; set; }
    }

    [UDOObject(ObjectTypes.enQualityControlTestPool, ObjectTypes.QualityControlTestPool, ObjectTypes.DORBEFEN_OQTP, ObjectTypes.dt_QualityControlTestPool, ObjectTypes.DORBEFEN_OQCCS, ObjectTypes.TestCodeset, ObjectTypes.otQualityControlTestPool, ObjectTypes.DORBEFEN_QCPool, ObjectTypes.DORBEFEN_OQCPOL, ObjectTypes.Test_Document)]
    public partial class QualityControlTestPool : QualityControlUDOBean, IQualityControlTestPool
    {
        public QualityControlTestPool(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_QCPool"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OQCP"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public string U_TestProtocolNo { get { return Get<string>(); } set { Set(value); } }
        public int U_QcTestPoolNo { get { return Get<int>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BinCode { get { return Get<string>(); } set { Set(value); } }
        public int U_ComplaintNo { get { return Get<int>(); } set { Set(value); } }
        public string U_PrjCode { get { return Get<string>(); } set { Set(value); } }
        public string U_InsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ElectronicSign { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_Created { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Start { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_OnHold { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_WaitingNcmr { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Closed { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_TestStatus { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_PassFailDate { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_TransType { get { return Get<string>(); } set { Set(value); } }
        public string U_BpCode { get { return Get<string>(); } set { Set(value); } }
        public int U_MnfOrder { get { return Get<int>(); } set { Set(value); } }
        public string U_MnfOprCode { get { return Get<string>(); } set { Set(value); } }
        public double U_SampleSize { get { return Get<double>(); } set { Set(value); } }
        public string U_BatchNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_LotNumber { get { return Get<string>(); } set { Set(value); } }
        public YesNoType? U_ParamsFromQPlan { get { return Get<YesNoType?>(); } set { Set(value); } }
        public string U_QualityPlanCode { get { return Get<string>(); } set { Set(value); } }
        public string U_LetterCode { get { return Get<string>(); } set { Set(value); } }
        public int U_NumberOfSamples { get { return Get<int>(); } set { Set(value); } }
        public string U_AcReObligatory { get { return Get<string>(); } set { Set(value); } }
        public int U_AcceptanceNumberReq { get { return Get<int>(); } set { Set(value); } }
        public int U_RejectionNumberReq { get { return Get<int>(); } set { Set(value); } }
        public string U_RefersTo { get { return Get<string>(); } set { Set(value); } }
        public string U_Header { get { return Get<string>(); } set { Set(value); } }
        public string U_Footer { get { return Get<string>(); } set { Set(value); } }
        public string U_Origin { get { return Get<string>(); } set { Set(value); } }
        public string DS_ManufacturingSeries { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingDocNum { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingOperationName { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingOperationTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ManufacturingOperationStatus { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_InspectorTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ComplaintSeries { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ComplaintNo { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_ComplaintDocNo { get { return GetFormValue(); } set { SetFormValue(value); } }
        public object DS_ComplaintDocEntry { get { return GetFormValue(); } set { SetFormValue(Convert.ToString(value)); } }

        // The pool screen's sources of the values it shows (the ones its data handlers clear); the
        // complaint's series, document number and entry have none on the screen.
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_ManufacturingDocNum", "TrMfDNmDs" },
            { "DS_ManufacturingSeries", "TrMfSerDs" },
            { "DS_ManufacturingOperationName", "TrMfONmDs" },
            { "DS_ManufacturingOperationStatus", "TrMfOStDs" },
            { "DS_ManufacturingOperationTableCode", "TrMfOTCDs" },
            { "DS_InspectorTableCode", "InspTCDs" },
            { "DS_ComplaintNo", "CmplNoDs" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    public partial class QualityControlTestPool
    {
        /// <summary>
        /// The pool's copy entry: the pool on the form is read with its lines, the form goes to add
        /// mode and gets the pool back without its key and numbers (as the add-on's other copy
        /// entries do, FormDataDuplicator).
        /// </summary>
        public static void DuplicateDocument(Form form)
        {
            UIUDOBean pool = new QualityControlTestPool(string.Empty);
            pool.LoadFromForm(form, true);
            form.Mode = BoFormMode.fm_ADD_MODE;
            pool.LoadToFormWithDuplicate(form);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    // The close check written from its caller: the pool screen's data handler (QualityControlTestPoolDataEventHandler.6),
    // which asks before a pool is closed (status CL) when this check gives 1 to 5, one message each.
    public partial class QualityControlTestPool
    {
        /// <summary>
        /// A new pool without a number takes the next pool number before it is added: the number its QC tests
        /// (U_QcPoolNo), its batch report and close check name it by, which its screen shows but does not let the
        /// user type (as a complaint takes its number).
        /// </summary>
        public override bool LoadToFormBeforeAdd(SAPbouiCOM.Form form)
        {
            if (U_QcTestPoolNo == 0)
            {
                var qm = new QueryManager();
                qm.CommandText = "SELECT MAX(\"U_QcTestPoolNo\") AS \"MaxNo\" FROM \"@DORBEFEN_OQCP\"";
                using (var rs = qm.Execute(Token))
                {
                    object max = rs.RecordCount == 0 ? null : rs.Fields.Item("MaxNo").Value;
                    U_QcTestPoolNo = (max == null || max is DBNull ? 0 : Convert.ToInt32(max)) + 1;
                }
            }
            return base.LoadToFormBeforeAdd(form);
        }

        /// <summary>
        /// Whether the pool's test status can close it. 0: yes; 5: the pool's test status is neither
        /// passed (PS) nor failed (FL); passed with fewer of its QC tests (U_QcPoolNo, the pool's
        /// number) passed than the acceptance number required: 1 while some of its tests are not
        /// closed (CL), else 2; failed with fewer of them failed than the rejection number required:
        /// 3 while some are not closed, else 4.
        /// </summary>
        // A judgement (no file gives the counting): a test counts by its own test status PS or FL,
        // against the pool's required numbers as they stand (U_AcReObligatory is not read).
        public int CheckIfTestStatusOfQCTestPoolIsCorrect()
        {
            bool passed = U_TestStatus == "PS";
            if (!passed && U_TestStatus != "FL")
                return 5;
            var qm = new QueryManager();
            qm.CommandText = "SELECT " +
                "SUM(CASE WHEN \"U_TestStatus\" = @testStatus THEN 1 ELSE 0 END) AS \"Counted\", " +
                "SUM(CASE WHEN IFNULL(\"U_Status\", '') <> @closed THEN 1 ELSE 0 END) AS \"NotClosed\" " +
                "FROM \"@DORBEFEN_OQCT\" WHERE \"U_QcPoolNo\" = @poolNo";
            qm.AddParameter("testStatus", U_TestStatus);
            qm.AddParameter("closed", "CL");
            qm.AddParameter("poolNo", U_QcTestPoolNo);
            int counted, notClosed;
            using (var rs = qm.Execute(string.Empty))
            {
                counted = Convert.ToInt32(rs.Fields.Item("Counted").Value is DBNull ? 0 : rs.Fields.Item("Counted").Value);
                notClosed = Convert.ToInt32(rs.Fields.Item("NotClosed").Value is DBNull ? 0 : rs.Fields.Item("NotClosed").Value);
            }
            if (counted >= (passed ? U_AcceptanceNumberReq : U_RejectionNumberReq))
                return 0;
            return (passed ? 1 : 3) + (notClosed > 0 ? 0 : 1);
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTestPool
{
    // Written from its callers: the pool screen's item handler (QualityControlTestPoolEventHandler.ComboSelect, .ValidateAndResize),
    // which calls it when a transaction type, batch or lot is chosen and shows the pool again.
    public partial class QualityControlTestPool
    {
        /// <summary>
        /// When the pool takes its parameters from its quality plan (U_ParamsFromQPlan, U_QualityPlanCode,
        /// 001's DORBEFEN_OQPL with its lines DORBEFEN_QPL1): the plan line whose quantity range holds the
        /// lot size gives the letter code, the number of samples and the acceptance and rejection numbers
        /// required, the plan whether they are obligatory; with no such line they are emptied.
        /// </summary>
        // A judgement (no file gives the lot size): the quantity of the pool's item that its transaction
        // document moved, as the inventory transaction log records it (as the batch and lot lists are read,
        // QualityControlTools.GetBatchLotSerialData), of the chosen batch (U_RefersTo B) or lot (L) only;
        // a document outside that log (manufacturing order, pick receipt) moved none.
        public void CalculateParametersFromQualityPlan()
        {
            if (U_ParamsFromQPlan != YesNoType.Yes || string.IsNullOrEmpty(U_QualityPlanCode))
                return;
            double quantity = GetTransactionQuantity();
            var qm = new QueryManager();
            qm.CommandText = "SELECT H.\"U_AcReObligatory\", L.\"U_LetterCode\", L.\"U_NumberOfSamples\", " +
                "L.\"U_AcceptanceNumber\", L.\"U_RejectionNumber\" FROM \"@DORBEFEN_OQPL\" H " +
                "LEFT JOIN \"@DORBEFEN_QPL1\" L ON L.\"Code\" = H.\"Code\" AND L.\"U_QuantityFrom\" <= @qty AND L.\"U_QuantityTo\" >= @qty " +
                "WHERE H.\"Code\" = @plan ORDER BY L.\"U_QuantityFrom\"";
            qm.AddParameter("qty", quantity);
            qm.AddParameter("plan", U_QualityPlanCode);
            using (var rs = qm.Execute(Token))
            {
                if (rs.RecordCount == 0)
                    return;
                U_AcReObligatory = Convert.ToString(rs.Fields.Item(0).Value);
                U_LetterCode = Convert.ToString(rs.Fields.Item(1).Value);
                U_NumberOfSamples = ToInt(rs.Fields.Item(2).Value);
                U_AcceptanceNumberReq = ToInt(rs.Fields.Item(3).Value);
                U_RejectionNumberReq = ToInt(rs.Fields.Item(4).Value);
            }
        }

        private static int ToInt(object value)
        {
            return value is DBNull || value == null ? 0 : Convert.ToInt32(value);
        }

        private double GetTransactionQuantity()
        {
            if (!int.TryParse(QCTestDocumentsGenerator.GetDocumentPropertiesByTransactionType(U_TransType).DocumentType, out int docType))
                return 0;
            string part = U_RefersTo == "B" && !string.IsNullOrEmpty(U_BatchNumber) ? "B.\"DistNumber\" = @part"
                : U_RefersTo == "L" && !string.IsNullOrEmpty(U_LotNumber) ? "B.\"LotNumber\" = @part" : null;
            var qm = new QueryManager();
            qm.CommandText = part == null
                ? "SELECT SUM(ABS(L.\"DocQty\")) FROM \"OITL\" L WHERE L.\"DocType\" = @docType AND L.\"DocEntry\" = @docEntry AND L.\"ItemCode\" = @itemCode"
                : "SELECT SUM(ABS(I.\"Quantity\")) FROM \"OITL\" L JOIN \"ITL1\" I ON I.\"LogEntry\" = L.\"LogEntry\" " +
                  "JOIN \"OBTN\" B ON B.\"ItemCode\" = I.\"ItemCode\" AND B.\"SysNumber\" = I.\"SysNumber\" " +
                  "WHERE L.\"DocType\" = @docType AND L.\"DocEntry\" = @docEntry AND L.\"ItemCode\" = @itemCode AND " + part;
            qm.AddParameter("docType", docType);
            qm.AddParameter("docEntry", U_MnfOrder);
            qm.AddParameter("itemCode", U_ItemCode ?? string.Empty);
            if (part != null)
                qm.AddParameter("part", U_RefersTo == "B" ? U_BatchNumber : U_LotNumber);
            using (var rs = qm.Execute(Token))
            {
                object value = rs.Fields.Item(0).Value;
                return value is DBNull || value == null ? 0 : Convert.ToDouble(value);
            }
        }
    }
}
