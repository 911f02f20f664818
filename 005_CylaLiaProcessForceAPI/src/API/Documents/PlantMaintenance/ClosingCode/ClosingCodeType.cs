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
}
