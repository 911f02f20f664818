/*
 * Contract implemented by PointType; it has the same four members as IMethod and the inspection
 * ICondition.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.PointType
{
    /// <summary>Inspection point type (UDO DORBEFEN_InsPntType, header DORBEFEN_OIPT).</summary>
    public interface IPointType : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_ClassCode { get; set; }
    }
}
