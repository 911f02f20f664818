/*
 * Binds the vehicle inspection reason UDO to its table, with every stored field a string read
 * through Get and Set. The group's key and name are not stored on the reason: LookUpFormValues
 * fetches them from the group table by U_VGrpCode, and FormDataSources ties the two DS_ properties
 * to the identifiers the base class uses for form values.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons
{
    [UDOObject(ObjectTypes.VehicleInspectionReason)]
    public class VehicleInspectionReason : QualityControlUDOBean, IVehicleInspectionReason
    {
        public VehicleInspectionReason(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_VehInspRsn"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCVC"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RsnName { get { return Get<string>(); } set { Set(value); } }
        public string U_VGrpCode { get { return Get<string>(); } set { Set(value); } }
        /// <summary>
        /// These are the check columns VehicleInspection reads back, where any value other than Y
        /// counts as off.
        /// </summary>
        public string U_ChSpills { get { return Get<string>(); } set { Set(value); } }
        public string U_Rubbish { get { return Get<string>(); } set { Set(value); } }
        public string U_SpProd { get { return Get<string>(); } set { Set(value); } }
        public string U_OdorInsp { get { return Get<string>(); } set { Set(value); } }
        public string U_PestInsp { get { return Get<string>(); } set { Set(value); } }
        public string U_PgInsp { get { return Get<string>(); } set { Set(value); } }
        public string U_Temp { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public string DS_GroupTableCode { get { return GetFormValue(); } set { SetFormValue(value); } }
        public string DS_GroupName { get { return GetFormValue(); } set { SetFormValue(value); } }

        /// <summary>
        /// Each key must equal a DS_ property name, since GetFormValue and SetFormValue are called
        /// without a name.
        /// </summary>
        private static readonly IDictionary<string, string> formDataSources = new Dictionary<string, string>
        {
            { "DS_GroupTableCode", "CviGTCDs" },
            { "DS_GroupName", "CviGNmDs" },
        };

        protected override IDictionary<string, string> FormDataSources
        {
            get { return formDataSources; }
        }

        protected override void LookUpFormValues()
        {
            // Finds the row of @DORBEFEN_OCVR, the group table, whose U_VGrpCode equals this
            // reason's. Its Code is copied into DS_GroupTableCode and its U_VGrpName into
            // DS_GroupName.
            LookUp("@DORBEFEN_OCVR", "U_VGrpCode", U_VGrpCode, new Dictionary<string, string> { { "Code", "DS_GroupTableCode" }, { "U_VGrpName", "DS_GroupName" } });
        }
    }
}
