using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.DownTime
{
    [UDOObject(ObjectTypes.DownTime, ObjectTypes.Document_DownTime, ObjectTypes.DORBEFEN_DownTime)]
    public partial class DownTime : CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlUDOBean, IDownTime
    {
        private readonly DownTimeLines reasons;

        public DownTime(string token) : base(token)
        {
            reasons = RegisterChild(new DownTimeLines(this), "Reasons");
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_DownTime"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_ODTM"; }
        }

        public override string KeyName
        {
            get { return "DocEntry"; }
        }

        public int DocEntry { get { return Get<int>(); } set { Set(value); } }
        public int DocNum { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_DocDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public int U_TechnicID { get { return Get<int>(); } set { Set(value); } }
        public int U_ReporterID { get { return Get<int>(); } set { Set(value); } }
        public int U_ClosedBy { get { return Get<int>(); } set { Set(value); } }
        public int U_MorDE { get { return Get<int>(); } set { Set(value); } }
        public int U_MorDN { get { return Get<int>(); } set { Set(value); } }
        public string U_RscCode { get { return Get<string>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RscLine { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_StartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_StartTime { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_EndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public int U_EndTime { get { return Get<int>(); } set { Set(value); } }
    }
}
