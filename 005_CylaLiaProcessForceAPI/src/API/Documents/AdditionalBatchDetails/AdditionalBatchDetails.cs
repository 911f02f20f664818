using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails
{
    [UDOObject(ObjectTypes.AdditionalBatchDetails, ObjectTypes.AdditionalBatchDetail, ObjectTypes.AdtBtchDetails, ObjectTypes.BatchAdditionalDetails)]
    public class AdditionalBatchDetails : UDOBean, IAdditionalBatchDetails
    {

        public AdditionalBatchDetails(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_AdtBtch"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OABT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public int U_SysNumber { get { return Get<int>(); } set { Set(value); } }
        public string U_SupNumber { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseEntry { get { return Get<int>(); } set { Set(value); } }
        public string U_BaseType { get { return Get<string>(); } set { Set(value); } }
        public string U_DistNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Revision { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionDesc { get { return Get<string>(); } set { Set(value); } }
        public string U_Status { get { return Get<string>(); } set { Set(value); } }
        public string U_Notes { get { return Get<string>(); } set { Set(value); } }
        public string U_LotNumber { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_BestBefDate { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_Origin { get { return Get<string>(); } set { Set(value); } }
    }
}
