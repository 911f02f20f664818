using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents
{
    /// <summary>Rework reason (UDO and header DORBEFEN_ORWRS); its group is a rework reason group (DORBEFEN_ORWRG).</summary>
    public interface IReworkReason : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ReasonGroup { get; set; }
        string U_Remarks { get; set; }
        /// <summary>The name of the reason's group (the group table's Name for U_ReasonGroup unless set).</summary>
        string GroupName { get; set; }
    }
}
