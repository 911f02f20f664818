namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// How a routing operation is tied to the operations before it (U_RelationType of the routing
    /// operations, two characters, "NO" when none).
    /// </summary>
    public enum OperationRelationType
    {
        [DatabaseValue("NO")]
        None,
        [DatabaseValue("FS")]
        finishstart,
        [DatabaseValue("SF")]
        startfinish,
        [DatabaseValue("SS")]
        startstart,
        [DatabaseValue("FF")]
        finishfinish,
        [DatabaseValue("SQ")]
        Sequence,
    }
}
