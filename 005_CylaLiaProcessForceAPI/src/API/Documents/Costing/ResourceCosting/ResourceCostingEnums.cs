using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.Costing.ResourceCosting
{
    /// <summary>Whether an overhead cost is fixed or variable (U_OverheadType of the overhead cost lines, stored
    /// as "F"/"V"). The right-click menus name them FixedOverhead/VariableOverhead: the same values.</summary>
    public enum OverheadType
    {
        None,
        Unknown,
        Unspecified,
        [DatabaseValue("F")] Fixed,
        [DatabaseValue("V")] Variable,
        Overhead,
        [DatabaseValue("F")] FixedOverhead = Fixed,
        [DatabaseValue("V")] VariableOverhead = Variable,
    }

    /// <summary>What an overhead cost is calculated from (U_OverheadSubtype of the overhead cost lines, stored as
    /// the codes of the six overhead columns: "F", "FO", "FP", "V", "VO", "VP"). The screens and managers name
    /// the same six under several names; those are the same values.</summary>
    public enum OverheadSubtype
    {
        None,
        Unknown,
        Unspecified,
        [DatabaseValue("F")] Fixed,
        [DatabaseValue("FO")] FixedOther,
        [DatabaseValue("FP")] FixedPercentage,
        [DatabaseValue("V")] Variable,
        [DatabaseValue("VO")] VariableOther,
        [DatabaseValue("VP")] VariablePercentage,
        ProductionOrderOverhead,
        [DatabaseValue("F")] FixedResource = Fixed,
        [DatabaseValue("F")] FixedResult = Fixed,
        [DatabaseValue("F")] FixedOverheadHoursBased = Fixed,
        [DatabaseValue("FO")] FixedMachine = FixedOther,
        [DatabaseValue("FO")] FixedGoods = FixedOther,
        [DatabaseValue("FO")] FixedOverheadCostBased = FixedOther,
        [DatabaseValue("FP")] FixedProcess = FixedPercentage,
        [DatabaseValue("FP")] FixedPrct = FixedPercentage,
        [DatabaseValue("FP")] FixedOverheadProcessBased = FixedPercentage,
        [DatabaseValue("V")] VariableResource = Variable,
        [DatabaseValue("V")] VariableResult = Variable,
        [DatabaseValue("V")] VariableOverheadHoursBased = Variable,
        [DatabaseValue("VO")] VariableMachine = VariableOther,
        [DatabaseValue("VO")] VariableGoods = VariableOther,
        [DatabaseValue("VO")] VariableOverheadCostBased = VariableOther,
        [DatabaseValue("VP")] VariableProcess = VariablePercentage,
        [DatabaseValue("VP")] VariablePrct = VariablePercentage,
        [DatabaseValue("VP")] VariableOverheadProcessBased = VariablePercentage,
    }

    /// <summary>The time of a resource an overhead cost applies to (U_ResourceTimeType, five letters: the codes
    /// the overhead costs screen keeps in its RscTime data source).</summary>
    public enum ResourceTimeType
    {
        [DatabaseValue("UNKWN")] Unknown,
        [DatabaseValue("SETUP")] Setup,
        [DatabaseValue("QUEUE")] Queue,
        [DatabaseValue("RUN")] Run,
        Stock,
        [DatabaseValue("STOCK")] StockTooling,
    }
}
