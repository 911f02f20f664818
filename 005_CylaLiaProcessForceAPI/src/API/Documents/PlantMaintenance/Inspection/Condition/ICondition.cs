/*
 * Contract implemented by Condition; the maintainable item namespace has its own ICondition for
 * condition lines, so qualify the namespace when both are in scope.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Condition
{
    /// <summary>Inspection condition (UDO DORBEFEN_InsCond, header DORBEFEN_OICN).</summary>
    public interface ICondition : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_ClassCode { get; set; }
    }
}
