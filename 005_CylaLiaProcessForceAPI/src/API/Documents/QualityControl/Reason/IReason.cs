/*
 * Contract for a quality control reason: code, name, remarks and reason group code, plus three DS_
 * values that show that group's table code, name and remarks on the form.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Reason
{
    /// <summary>Quality control reason (UDO DORBEFEN_Reason, table DORBEFEN_ORSN).</summary>
    public interface IReason : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RsnCode { get; set; }
        string U_RsnName { get; set; }
        string U_RsnRemarks { get; set; }
        string U_RsnGrpCode { get; set; }
        string DS_ReasonGroupTableCode { get; set; }
        string DS_ReasonGroupName { get; set; }
        string DS_ReasonGroupRemarks { get; set; }
    }
}
