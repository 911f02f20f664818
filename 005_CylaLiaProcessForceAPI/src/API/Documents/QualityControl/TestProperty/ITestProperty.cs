using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty
{
    /// <summary>Quality control test property (UDO DORBEFEN_TestPrp, table DORBEFEN_OTPR).</summary>
    public partial interface ITestProperty : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TestPrpCode { get; set; }
        string U_TestPrpName { get; set; }
        string U_TestPrpRemarks { get; set; }
        string U_TestPrpGrpCode { get; set; }
        string DS_TestPropertyGroupTableCode { get; set; }
        string DS_TestPropertyGroupName { get; set; }
        string DS_TestPropertyGroupRemarks { get; set; }
        ITestPropertyWords Words { get; }
    }

    /// <summary>The test property's words (table DORBEFEN_TPR1); as a collection, the current line.</summary>
    public interface ITestPropertyWords : IUDOChildBean, IEnumerable<ITestPropertyWords>
    {
        string U_WordCode { get; set; }
        // The chosen word's name and remarks the screen shows on the line; not stored.
        string DS_WordName { get; set; }
        string DS_WordRemarks { get; set; }
    }
}
