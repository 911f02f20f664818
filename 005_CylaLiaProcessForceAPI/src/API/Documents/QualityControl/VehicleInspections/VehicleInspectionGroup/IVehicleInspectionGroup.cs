/*
 * Declares the vehicle inspection group record: key, name, and the group code and name that
 * reasons refer to through U_VGrpCode.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup
{
    /// <summary>Vehicle inspection group (UDO DORBEFEN_VehInspGrp, table DORBEFEN_OCVR).</summary>
    public interface IVehicleInspectionGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_VGrpCode { get; set; }
        string U_VGrpName { get; set; }
    }
}
