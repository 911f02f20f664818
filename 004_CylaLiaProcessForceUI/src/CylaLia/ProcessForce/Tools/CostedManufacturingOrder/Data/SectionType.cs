/*
 * Planned, actual and variance sections; Planned is the default, and there is no Unknown member.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    internal enum SectionType
    {
        Planned,
        Actual,
        Variance
    }
}
