namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// How a routing operation is tied to the operations before it (U_RelationType of the routing
    /// operations, two characters, "NO" when none;
    /// the codes of the others are given nowhere, so they are stored under their names).
    /// </summary>
    public enum OperationRelationType
    {
        [DatabaseValue("NO")]
        None,
        finishstart,
        startfinish,
        startstart,
        finishfinish,
        Sequence,
        // The relation screen's types (its manager sets them).
        Sequential,
        Lagging,
        Finishing,
        Overlapping,
        Starting,
    }
}
