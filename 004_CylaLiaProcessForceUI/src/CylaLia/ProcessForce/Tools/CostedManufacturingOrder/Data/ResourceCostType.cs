/*
 * Planned, actual or variance resource cost; Unknown is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    internal enum ResourceCostType
    {
        Unknown,
        Planned,
        Actual,
        Variance
    }
}
