/*
 * Contract implemented by Aspect; the maintainable item namespace declares a different IAspect for
 * its aspect lines, so qualify the namespace when both are in scope.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Aspect
{
    /// <summary>Inspection aspect (UDO DORBEFEN_InsAspect, header DORBEFEN_OIAS).</summary>
    public interface IAspect : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.TimeDependencyType U_TimeDependency { get; set; }
        string U_ClassCode { get; set; }
        string U_MeterUnit { get; set; }
        string U_MeterUnitName { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_OutOfService { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_RandomResult { get; set; }
    }
}
