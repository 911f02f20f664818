using System;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents
{
    /// <summary>Scrap reason (UDO and header DORBEFEN_OSCRS); its group is a scrap reason group (DORBEFEN_OSCRG).</summary>
    public interface IScrapReasons : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_ReasonGroup { get; set; }
        string U_Remarks { get; set; }
        /// <summary>The name of the reason's group (the group table's Name for U_ReasonGroup unless set).</summary>
        string GroupName { get; set; }
    }
}
