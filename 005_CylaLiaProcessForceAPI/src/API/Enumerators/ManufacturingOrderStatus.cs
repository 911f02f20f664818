namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Status of a manufacturing order (U_Status of the manufacturing order table; its valid values
    /// NS, SC, RL, ST, FI, CL).
    /// </summary>
    public enum ManufacturingOrderStatus
    {
        [DatabaseValue("NS")]
        NotScheduled = 1,
        [DatabaseValue("SC")]
        Scheduled,
        [DatabaseValue("RL")]
        Released,
        [DatabaseValue("ST")]
        Started,
        [DatabaseValue("FI")]
        Finished,
        [DatabaseValue("CL")]
        Closed,
        /// <summary>The status a copied order starts with (the form's copy clears its dates and
        /// links): a new order's status, not scheduled.</summary>
        [DatabaseValue("NS")]
        ModificationOrder = NotScheduled
    }
}
