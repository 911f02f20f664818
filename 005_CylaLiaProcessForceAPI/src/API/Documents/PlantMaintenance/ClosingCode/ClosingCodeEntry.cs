using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.ClosingCode
{
    /// <summary>The kind of a closing code (U_Type: A, C, F, P).</summary>
    public enum ClosingCodeType
    {
        [DatabaseValue("A")]
        Available,
        [DatabaseValue("C")]
        CorrectiveMaintenance,
        [DatabaseValue("F")]
        Failure,
        [DatabaseValue("P")]
        PreventiveMen,
    }

    /// <summary>One closing code row of the closing code screen; OriginalCode is the code it was read under.</summary>
    public class ClosingCodeEntry
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string OriginalCode { get; set; }
    }
}
