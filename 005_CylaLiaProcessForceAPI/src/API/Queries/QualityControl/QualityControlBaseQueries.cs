namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    /// <summary>The queries of the quality control screens (tests, protocols, complaints).</summary>
    public partial class QualityControlBaseQueries
    {
    }
}
