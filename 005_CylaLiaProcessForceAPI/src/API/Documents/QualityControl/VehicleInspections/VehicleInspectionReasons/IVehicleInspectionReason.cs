/*
 * Declares the vehicle inspection reason record: its code and name, its group, one text flag per
 * vehicle check, remarks, and two display values for the group taken from the group table.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons
{
    /// <summary>Vehicle inspection reason (UDO DORBEFEN_VehInspRsn, table DORBEFEN_OCVC).</summary>
    public interface IVehicleInspectionReason : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RsnCode { get; set; }
        string U_RsnName { get; set; }
        string U_VGrpCode { get; set; }
        /// <summary>
        /// Check flags are stored as text. The reason list built in VehicleInspection treats only Y
        /// as set.
        /// </summary>
        string U_ChSpills { get; set; }
        string U_Rubbish { get; set; }
        string U_SpProd { get; set; }
        string U_OdorInsp { get; set; }
        string U_PestInsp { get; set; }
        string U_PgInsp { get; set; }
        string U_Temp { get; set; }
        string U_Remarks { get; set; }
        string DS_GroupTableCode { get; set; }
        string DS_GroupName { get; set; }
    }
}
