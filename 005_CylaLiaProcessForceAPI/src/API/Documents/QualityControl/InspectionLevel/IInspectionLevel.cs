/*
 * Declares an inspection level's fields; U_Code is the value InspectionLevel.CanDelete searches
 * for, and InspectionLevel implements it.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel
{
    /// <summary>Quality control inspection level (UDO DORBEFEN_InspectionLvl, table DORBEFEN_OILV).</summary>
    public interface IInspectionLevel : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
    }
}
