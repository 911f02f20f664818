/*
 * Eight cost categories: material and resource cost, each with fixed and variable overhead, plus
 * total cost and unit-of-measure cost.
 */
namespace CylaLia.ProcessForce.Tools.CostedManufacturingOrder.Data
{
    internal enum CostType
    {
        MaterialCost,
        MaterialFixedOverheadCost,
        MaterialVariableOverheadCost,
        ResourceCost,
        ResourceFixedOverheadCost,
        ResourceVariableOverheadCost,
        TotalCost,
        UoMCost
    }
}
