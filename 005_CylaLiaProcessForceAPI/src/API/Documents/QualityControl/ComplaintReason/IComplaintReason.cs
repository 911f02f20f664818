/*
 * Declares a complaint reason's stored fields plus two DS_ values for the group it points at;
 * ComplaintReason serves the DS_ ones through form values, not stored fields.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason
{
    /// <summary>Complaint reason (UDO DORBEFEN_ComplaintRsn, table DORBEFEN_OCRS).</summary>
    public interface IComplaintReason : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RsnCode { get; set; }
        string U_GrpCode { get; set; }
        string U_Customer { get; set; }
        string U_Supplier { get; set; }
        string U_Internal { get; set; }
        string U_Remarks { get; set; }
        string DS_GroupTableCode { get; set; }
        string DS_GroupName { get; set; }
    }
}
