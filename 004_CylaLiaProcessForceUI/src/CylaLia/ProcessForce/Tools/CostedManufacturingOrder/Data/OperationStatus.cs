/*
 * Operation progress with explicit values; Unknown is 0, so an unset value reads Unknown.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    internal enum OperationStatus
    {
        Unknown = 0,
        NotStarted = 1,
        Started = 2
    }
}
