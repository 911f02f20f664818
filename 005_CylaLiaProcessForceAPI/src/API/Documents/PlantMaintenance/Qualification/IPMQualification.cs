/*
 * Declares the six fields of a maintenance qualification on top of the IUDOBean and UIUDOBean
 * contracts; PMQualification implements it, so callers can hold either the interface or the class.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Qualification
{
    /// <summary>Maintenance qualification (UDO DORBEFEN_Qualifctn, header DORBEFEN_OQLF).</summary>
    public interface IPMQualification : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_Description { get; set; }
        string U_Class { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_Active { get; set; }
        CylaLia.ProcessForce.API.Enumerators.YesNoType U_TrainingRecord { get; set; }
    }
}
