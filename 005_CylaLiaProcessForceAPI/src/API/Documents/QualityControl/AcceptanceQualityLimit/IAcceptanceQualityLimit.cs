using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.AcceptanceQualityLimit
{
    /// <summary>Quality control acceptance quality limit (UDO DORBEFEN_AccQualLmt, table DORBEFEN_OAQL).</summary>
    public interface IAcceptanceQualityLimit : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
    }
}
