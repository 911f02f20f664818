/*
 * Declares a test property group's stored fields: the record's Code and Name plus the group's own
 * code, name and remarks, with no line collections.
 */
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup
{
    /// <summary>Quality control test property group (UDO DORBEFEN_TestPrpGrp, table DORBEFEN_OTPG).</summary>
    public interface ITestPropertyGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TestPrpGrpCode { get; set; }
        string U_TestPrpGrpName { get; set; }
        string U_TestPrpGrpRemarks { get; set; }
    }
}
