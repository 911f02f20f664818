using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.QualityControl.Reason
{
    /// <summary>Quality control reason (UDO DORBEFEN_Reason, header DORBEFEN_ORSN).</summary>
    public interface IReason : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_RsnCode { get; set; }
        string U_RsnGrpCode { get; set; }
    }
}
