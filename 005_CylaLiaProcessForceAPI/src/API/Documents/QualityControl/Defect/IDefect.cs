/*
 * Declares a defect's stored fields and three DS_ values describing its defect group; Defect takes
 * the DS_ values from the group table rather than storing them.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Defect
{
    /// <summary>Quality control defect (UDO DORBEFEN_Defect, table DORBEFEN_ODEF).</summary>
    public interface IDefect : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_DefCode { get; set; }
        string U_DefName { get; set; }
        string U_DefRemarks { get; set; }
        string U_DefGrpCode { get; set; }
        string DS_DefectGroupTableCode { get; set; }
        string DS_DefectGroupName { get; set; }
        string DS_DefectGroupRemarks { get; set; }
    }
}
