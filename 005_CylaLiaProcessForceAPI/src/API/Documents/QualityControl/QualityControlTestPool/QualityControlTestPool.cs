using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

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
        string DS_ComplaintDocEntry { get; set; }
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
        public string DS_ComplaintDocEntry { get { return GetFormValue(); } set { SetFormValue(value); } }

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
