/*
 * Contract for a sampling table: code, name, U_Code, U_Name and remarks, all as text. Quality
 * plans refer to it through U_Code.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable
{
    /// <summary>Quality control sampling table (UDO DORBEFEN_SamplingTbl, table DORBEFEN_OSTB).</summary>
    public interface ISamplingTable : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Code { get; set; }
        string U_Name { get; set; }
        string U_Remarks { get; set; }
    }
}
