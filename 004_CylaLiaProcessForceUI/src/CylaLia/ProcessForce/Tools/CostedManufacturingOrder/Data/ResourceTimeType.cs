/*
 * Resource time kinds: queue, run, setup and stock; Unknown is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    internal enum ResourceTimeType
    {
        Unknown,
        Queue,
        Run,
        Setup,
        Stock
    }
}
