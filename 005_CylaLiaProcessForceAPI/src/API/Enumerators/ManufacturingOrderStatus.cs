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
        /// <summary>The status the form's copy of an order gives the copy (it clears its dates and
        /// links): stored as a new order's status, not scheduled (read back as NotScheduled).</summary>
        [DatabaseValue("NS")]
        ModificationOrder,
        /// <summary>The stored status "NO": the order's status is still to be worked out (the order screen's status reader).</summary>
        [DatabaseValue("NO")]
        CalculateOrderStatus,
        // The scheduling board's names of the not scheduled status.
        [DatabaseValue("NS")]
        Planned = NotScheduled,
        [DatabaseValue("NS")]
        NotStarted = NotScheduled,
        // The one-letter names the order's context menu initializer uses (its comments give R, S, F, N).
        [DatabaseValue("NS")]
        N = NotScheduled,
        // P (planned) and C stand with R and S for the open orders there; C is read as Scheduled (a judgement: no file gives it).
        [DatabaseValue("NS")]
        P = NotScheduled,
        [DatabaseValue("SC")]
        C = Scheduled,
        [DatabaseValue("RL")]
        R = Released,
        [DatabaseValue("ST")]
        S = Started,
        [DatabaseValue("FI")]
        F = Finished,
        // The names the order screen's operation delete checks (a judgement: both read as closed, CL).
        [DatabaseValue("CL")]
        ClosedAction = Closed,
        [DatabaseValue("CL")]
        ClosedManually = Closed,
    }
}
