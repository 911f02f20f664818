/*
 * Declares the reason code record: key and name, the reason's own code and description, the reason
 * group it is filed under, and remarks.
 */
using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ReasonCode
{
    /// <summary>Reason code (UDO and header DORBEFEN_ORSCD, archive DORBEFEN_AORSCD).</summary>
    public interface IReasonCode : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ReasonCode { get; set; }
        string U_ReasonDesc { get; set; }
        string U_ReasonGroup { get; set; }
        string U_Remarks { get; set; }
    }
}
