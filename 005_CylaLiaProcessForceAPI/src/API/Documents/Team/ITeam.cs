using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.Team
{
    /// <summary>Team (UDO DORBEFEN_Team, header DORBEFEN_OTEM).</summary>
    public interface ITeam : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TeamCode { get; set; }
        int U_TeamChargehandId { get; set; }
        string U_Remarks { get; set; }
        ITeamMembers Members { get; }
    }

    /// <summary>Members lines (table DORBEFEN_TEM1); as a collection, the current line.</summary>
    public interface ITeamMembers : IUDOChildBean, IEnumerable<ITeamMembers>
    {
        string U_TeamCode { get; set; }
        int U_EmpId { get; set; }
        string U_Remarks { get; set; }
    }
}
