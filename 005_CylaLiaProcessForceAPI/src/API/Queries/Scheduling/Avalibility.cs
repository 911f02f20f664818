namespace CylaLia.ProcessForce.API.Queries.Scheduling
{
    /// <summary>
    /// A resource's availability in one period of the scheduling board's load report, as the
    /// report's resource lines hold it (written from its callers). The report's computations and
    /// the queries that read it (GetMinutes, the load queries) wait with the load report's pieces.
    /// </summary>
    public class Avalibility
    {
    }
}
