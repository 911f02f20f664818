/*
 * Binds the vehicle inspection group UDO to its table and refuses deletion while any reason still
 * refers to the group.
 */
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup
{
    [UDOObject(ObjectTypes.VehicleInspectionGroup, ObjectTypes.DORBEFEN_OVIG)]
    public class VehicleInspectionGroup : QualityControlUDOBean, IVehicleInspectionGroup
    {
        public VehicleInspectionGroup(string token) : base(token)
        {
        }

        public override string UDOCode
        {
            get { return "DORBEFEN_VehInspGrp"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OCVR"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_VGrpCode { get { return Get<string>(); } set { Set(value); } }
        public string U_VGrpName { get { return Get<string>(); } set { Set(value); } }

        /// <summary>Only a saved record that nothing points at can be deleted.</summary>
        public override bool CanDelete()
        {
            // The && skips the IsUsed query whenever the base check already refuses. IsUsed is
            // asked about this group's U_VGrpCode in the U_VGrpCode column of @DORBEFEN_OCVC, the
            // reason table.
            return base.CanDelete() && !(IsUsed("@DORBEFEN_OCVC", "U_VGrpCode", U_VGrpCode));
        }
    }
}
