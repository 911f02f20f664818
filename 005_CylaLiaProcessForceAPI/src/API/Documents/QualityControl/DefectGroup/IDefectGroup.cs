/*
 * Declares a defect group's fields; U_DefGrpCode is the value defects point at, and DefectGroup
 * implements it.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.DefectGroup
{
    /// <summary>Quality control defect group (UDO DORBEFEN_DefectGrp, table DORBEFEN_ODEG).</summary>
    public interface IDefectGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_DefGrpCode { get; set; }
        string U_DefGrpName { get; set; }
        string U_DefGrpRemarks { get; set; }
    }
}
