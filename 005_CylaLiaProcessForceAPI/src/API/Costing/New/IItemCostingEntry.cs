using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Costing.New
{
    /// <summary>The new costing's result of costing one item: its rolled report, one row a line of the costed tree.</summary>
    public interface IItemCostingEntry
    {
        ICostRolledReport RolledReport { get; }
    }

    public interface ICostRolledReport
    {
        IEnumerable<ICostRolledRow> Rows { get; }
    }

    /// <summary>A row of the rolled report: its place in the tree (its and its parent's guid), its kind and bill, and whether the screen shows it collapsed.</summary>
    public interface ICostRolledRow
    {
        string U_Guid { get; }
        string U_ParentGuid { get; }
        CostedBomLineType U_LineType { get; }
        string U_BomCode { get; }
        bool Collapsed { get; set; }
    }

    /// <summary>The kind of a rolled report row: the final good, a sub-assembly, a raw material, a routing (Operation), one of its operations (OperationResource) and a resource of that (CapacityWorkPlace).</summary>
    public enum CostedBomLineType
    {
        FinalGood,
        SubAssy,
        RawMaterial,
        Operation,
        OperationResource,
        CapacityWorkPlace,
    }
}
