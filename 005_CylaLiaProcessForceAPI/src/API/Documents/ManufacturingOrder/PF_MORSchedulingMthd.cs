namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>Scheduling method of a manufacturing order (U_SchedulingMtd holds the name; default Forward).</summary>
    public enum PF_MORSchedulingMthd
    {
        [CylaLia.ProcessForce.API.Enumerators.DatabaseValue("Forward")]
        Forward,
        [CylaLia.ProcessForce.API.Enumerators.DatabaseValue("Backward")]
        Backward,
        // The scheduling board's spellings.
        [CylaLia.ProcessForce.API.Enumerators.DatabaseValue("Forward")]
        sForward = Forward,
        [CylaLia.ProcessForce.API.Enumerators.DatabaseValue("Backward")]
        sReverse = Backward,
    }
}
