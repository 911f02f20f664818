/*
 * Declares an inspector group's fields; U_InsGrpCode is the value inspectors and NCMR inspectors
 * point at, and InspectorGroup implements it.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup
{
    /// <summary>Quality control inspector group (UDO DORBEFEN_InspectorGrp, table DORBEFEN_OING).</summary>
    public interface IInspectorGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_InsGrpCode { get; set; }
        string U_InsGrpName { get; set; }
        string U_InsGrpRemarks { get; set; }
    }
}
