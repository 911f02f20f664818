/*
 * Contract for a quality plan master record: code, name, type, severity, sampling table,
 * inspection level, acceptance limit and the U_AcReObligatory flag, all held as text, with form
 * loading from UIUDOBean.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan
{
    /// <summary>Quality plan (UDO DORBEFEN_QualityPlan, table DORBEFEN_OQPL).</summary>
    public interface IQualityPlan : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Type { get; set; }
        string U_SeverityType { get; set; }
        /// <summary>
        /// Holds a sampling table's U_Code; SamplingTable.CanDelete searches this column before it
        /// allows a delete.
        /// </summary>
        string U_SamplingTable { get; set; }
        string U_InspectionLevel { get; set; }
        string U_AcceptanceQualityLimit { get; set; }
        string U_AcReObligatory { get; set; }
        string U_Remarks { get; set; }
    }
}
