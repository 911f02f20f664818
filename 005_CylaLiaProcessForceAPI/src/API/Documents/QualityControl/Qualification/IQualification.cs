using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Qualification
{
    /// <summary>Quality control qualification of a business partner (UDO DORBEFEN_QCQual over the master data table DORBEFEN_OQCQ).</summary>
    public interface IQualification : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        int U_Rating { get; set; }
        string U_Remarks { get; set; }
    }
}
