namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// How a routing operation is tied to the operations before it (U_RelationType of the routing
    /// operations, two characters, "NO" when none;
    /// the codes of the scheduling ones are given nowhere, so they are stored under their names).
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
        // The relation screen's types (its manager sets them), under codes of their own that fit the
        // two characters of the field (the first commit gives none).
        [DatabaseValue("SQ")]
        Sequential,
        [DatabaseValue("LG")]
        Lagging,
        [DatabaseValue("FN")]
        Finishing,
        [DatabaseValue("OV")]
        Overlapping,
        [DatabaseValue("ST")]
        Starting,
    }
}
