using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.AdditionalBatchDetails
{
    /// <summary>Additional batch details (UDO DORBEFEN_AdtBtch, header DORBEFEN_OABT).</summary>
    public interface IAdditionalBatchDetails : IUDOBean, UIUDOBean
    {
        UDFItems UDFItems { get; }
        string Code { get; set; }
        string Name { get; set; }
        string U_ItemCode { get; set; }
        int U_SysNumber { get; set; }
        string U_SupNumber { get; set; }
        int U_BaseEntry { get; set; }
        string U_BaseType { get; set; }
        string U_DistNumber { get; set; }
        string U_Revision { get; set; }
        string U_RevisionDesc { get; set; }
        string U_Status { get; set; }
        string U_Notes { get; set; }
        string U_LotNumber { get; set; }
        string U_Remarks { get; set; }
        DateTime U_BestBefDate { get; set; }
        string U_Origin { get; set; }
    }
}
