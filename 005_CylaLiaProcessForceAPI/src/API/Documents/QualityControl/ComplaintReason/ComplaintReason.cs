/*
 * Maps a complaint reason record onto a bean and fills in, for its screen, the group the reason
 * belongs to. Stored fields go through Get and Set. The two DS_ properties go through GetFormValue
 * and SetFormValue instead. LookUpFormValues finds their values by reading the complaint group
 * table with the reason's U_GrpCode, and formDataSources ties each DS_ property name to a form
 * data source ID.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason
{
    [UDOObject(ObjectTypes.ComplaintReason, ObjectTypes.otQualityControlComplaintReason, ObjectTypes.ProcessForceDocument_ComplaintReason)]
    public class ComplaintReason : QualityControlUDOBean, IComplaintReason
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
        public string DS_GroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_GroupName { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>
        /// Keys must match the DS_ property names, which is also how LookUpFormValues names its
        /// targets; being static, one map is shared by every instance.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_GroupTableCode", "CrsGTCDs" },
            { "DS_GroupName", "CrsGNmDs" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            // Asks LookUp for the @DORBEFEN_OCGR row whose U_GrpCode equals this reason's
            // U_GrpCode, mapping that row's Code and U_GrpName columns onto the two DS_ names. The
            // "@" prefix is how SAP Business One names user tables in SQL.
            LookUp("@DORBEFEN_OCGR", "U_GrpCode", U_GrpCode, new Dictionary<string, string> { { "Code", "DS_GroupTableCode" }, { "U_GrpName", "DS_GroupName" } });
        }
    }
}
