using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ReasonGroup
{
    /// <summary>Reason group of production (UDO DORBEFEN_ORSGRP, the Reason Groups screen).</summary>
    public interface IReasonGroup : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ReasonGrpCode { get; set; }
        string U_ReasonGrpDesc { get; set; }
    }
}
