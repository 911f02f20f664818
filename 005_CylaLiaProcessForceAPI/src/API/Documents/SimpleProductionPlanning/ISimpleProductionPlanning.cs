using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.SimpleProductionPlanning
{
    /// <summary>Simple production planning: a resource's plan of a day (header DORBEFEN_OSPP).</summary>
    public interface ISimpleProductionPlanning : IUDOBean, UIUDOBean
    {
        string U_SppRscCode { get; set; }
        DateTime U_SppDate { get; set; }
        ISimpleProductionPlanningOperations Operations { get; }
    }

    /// <summary>The manufacturing order operations planned (table DORBEFEN_SPP1); as a collection, the current line.</summary>
    public interface ISimpleProductionPlanningOperations : IUDOChildBean, IEnumerable<ISimpleProductionPlanningOperations>
    {
        int U_MorDocEntry { get; set; }
        string U_OprCode { get; set; }
    }
}
