using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolGroup
{
    /// <summary>Quality control test protocol group (UDO DORBEFEN_TestPrclGrp, table DORBEFEN_OTCG).</summary>
    public interface ITestProtocolGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_GrpCode { get; set; }
        string U_GrpName { get; set; }
        string U_GrpRemarks { get; set; }
    }
}
