/*
 * Contract for the inspection method header, implemented by Method, whose properties pass straight
 * through to the bean base.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.Method
{
    /// <summary>Inspection method (UDO DORBEFEN_InsMethod, header DORBEFEN_OIMT).</summary>
    public interface IMethod : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_ClassCode { get; set; }
    }
}
