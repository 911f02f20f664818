using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction
{
    [UDOObject(ObjectTypes.NcmrTransaction, ObjectTypes.DORBEFEN_TQualityNCMR, ObjectTypes.DORBEFEN_NcmrTrans, ObjectTypes.ReasonNcmrTransaction)]
    public class NcmrTransaction : UDOBean, INcmrTransaction
    {
        public NcmrTransaction(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_NcmrTrans"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ONTR"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public int Series { get { return Get<int>(); } set { Set(value); } }
        public int U_NcmrNo { get { return Get<int>(); } set { Set(value); } }
        public int U_QcTestNo { get { return Get<int>(); } set { Set(value); } }
        public string U_NcmrCrtCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public DateTime? U_Created { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Started { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_OnHold { get { return Get<DateTime?>(); } set { Set(value); } }
        public DateTime? U_Closed { get { return Get<DateTime?>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_CorrAction { get { return Get<string>(); } set { Set(value); } }
        public string U_ContAction { get { return Get<string>(); } set { Set(value); } }
        public string U_RecAction { get { return Get<string>(); } set { Set(value); } }
        public string U_PurItems { get { return Get<string>(); } set { Set(value); } }
        public string U_ManItems { get { return Get<string>(); } set { Set(value); } }
        public string U_RetItems { get { return Get<string>(); } set { Set(value); } }
        public string U_Notes { get { return Get<string>(); } set { Set(value); } }
    }
}
