using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MeterReading;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.EffectiveMeterType
{
    /// <summary>One effective meter type row of its screen; OriginalCode is the code it was read under.</summary>
    public class EffectiveMeterTypeEntry
    {
        public string Code { get; set; }
        public string OriginalCode { get; set; }
        public string TypeName { get; set; }
        public EntryType EntryType { get; set; }
        public string MeterUnit { get; set; }
        public string MeterUnitName { get; set; }
    }
}
