namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// How far an MRP run's recommendation (U_Opened of DORBEFEN_OMRC) has been opened into documents:
    /// A open and C closed, as the upgrade action that set the opened statuses writes them; no file
    /// gives the partly closed code, P is a judgement. The two validator versions name the same
    /// statuses rsInProcess/rsDone and Partially_Closed/Closed.
    /// </summary>
    public enum RecommendationStatus
    {
        [DatabaseValue("A")]
        Open,
        [DatabaseValue("P")]
        Partially_Closed,
        [DatabaseValue("C")]
        Closed,
        [DatabaseValue("P")]
        rsInProcess = Partially_Closed,
        [DatabaseValue("C")]
        rsDone = Closed
    }
}
