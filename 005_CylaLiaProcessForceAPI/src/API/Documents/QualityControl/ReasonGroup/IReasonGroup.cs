/*
 * Contract for a reason group: code, name and the group's own code, name and remarks. Reasons and
 * NCMR reasons refer to it by U_RsnGrpCode.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ReasonGroup
{
    /// <summary>Quality control reason group (UDO DORBEFEN_ReasonGrp, table DORBEFEN_ORSG).</summary>
    public interface IReasonGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RsnGrpCode { get; set; }
        string U_RsnGrpName { get; set; }
        string U_RsnGrpRemarks { get; set; }
    }
}
