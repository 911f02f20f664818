namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    /// <summary>Whether an overhead cost is fixed or variable (U_OverheadType of the overhead cost lines).</summary>
    public enum OverheadType
    {
        None,
        Unknown,
        Unspecified,
        Fixed,
        Variable,
        FixedOverhead,
        VariableOverhead,
        Overhead,
    }

    /// <summary>What an overhead cost is calculated from (U_OverheadSubtype of the overhead cost lines).</summary>
    public enum OverheadSubtype
    {
        None,
        Unknown,
        Unspecified,
        Fixed,
        FixedGoods,
        FixedMachine,
        FixedOther,
        FixedOverheadCostBased,
        FixedOverheadHoursBased,
        FixedOverheadProcessBased,
        FixedPercentage,
        FixedPrct,
        FixedProcess,
        FixedResource,
        FixedResult,
        ProductionOrderOverhead,
        Variable,
        VariableGoods,
        VariableMachine,
        VariableOther,
        VariableOverheadCostBased,
        VariableOverheadHoursBased,
        VariableOverheadProcessBased,
        VariablePercentage,
        VariablePrct,
        VariableProcess,
        VariableResource,
        VariableResult,
    }

    /// <summary>The time of a resource an overhead cost applies to (U_ResourceTimeType).</summary>
    public enum ResourceTimeType
    {
        Unknown,
        Setup,
        Queue,
        Run,
        Stock,
        StockTooling,
    }
}
