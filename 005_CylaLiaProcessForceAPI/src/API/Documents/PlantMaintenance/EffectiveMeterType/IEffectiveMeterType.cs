/*
 * Contract implemented by EffectiveMeterType; its TypeName, MeterUnit and EntryType fields have
 * counterparts of the same name and type on the maintainable item's effective meter lines.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.EffectiveMeterType
{
    /// <summary>Effective meter type (UDO DORBEFEN_EMType, header DORBEFEN_OEMT).</summary>
    public interface IEffectiveMeterType : IUDOBean, UIUDOBean
    {
        string Code { get; set; }
        string Name { get; set; }
        string U_TypeName { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading.EntryType U_EntryType { get; set; }
        string U_MeterUnit { get; set; }
        string U_MeterUnitName { get; set; }
    }
}
