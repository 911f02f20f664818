/*
 * Declares the five fields of a maintenance priority on top of the IUDOBean and UIUDOBean
 * contracts; Priority implements it, with U_Order an int and U_IsDefault a YesNoType flag.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Priority
{
    /// <summary>Maintenance priority (UDO DORBEFEN_Priority, header DORBEFEN_OPRI).</summary>
    public interface IPriority : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        int U_Order { get; set; }
        string U_Description { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_IsDefault { get; set; }
    }
}
