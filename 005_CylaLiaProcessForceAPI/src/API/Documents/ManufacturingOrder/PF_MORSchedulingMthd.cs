namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>Scheduling method of a manufacturing order (U_SchedulingMtd holds the name; default Forward).</summary>
    public enum PF_MORSchedulingMthd
    {
        Forward,
        Backward,
    }
}
