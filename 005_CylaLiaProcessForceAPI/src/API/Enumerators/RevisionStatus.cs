namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>Status of an item revision (U_Status of the item details revisions).</summary>
    public enum RevisionStatus
    {
        [DatabaseValue("ACT")]
        Active,
        [DatabaseValue("BPO")]
        BeingPhasedOut,
        [DatabaseValue("ENG")]
        Engineering,
        [DatabaseValue("OBS")]
        Obsolete,
    }
}
