using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading
{
    /// <summary>Meter reading (UDO DORBEFEN_MeterRead, header DORBEFEN_OMRD).</summary>
    public interface IMeterReading : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        IMeterReadingInheritences Inheritences { get; }
    }

    /// <summary>Inheritences lines (table DORBEFEN_MRD1); as a collection, the current line.</summary>
    public interface IMeterReadingInheritences : IUDOChildBean, IEnumerable<IMeterReadingInheritences>
    {
        string U_MICode { get; set; }
        string U_MeterType { get; set; }
        string U_MeterUnit { get; set; }
        string U_Inherited { get; set; }
    }
}
