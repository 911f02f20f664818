using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason
{
    [UDOObject(ObjectTypes.ComplaintReason)]
    public class ComplaintReason : UDOBean, IComplaintReason
    {

        public ComplaintReason(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_ComplaintRsn"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCRS"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string U_GrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Customer { get { return Get<string>(); } set { Set(value); } }
        public string U_Supplier { get { return Get<string>(); } set { Set(value); } }
        public string U_Internal { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
