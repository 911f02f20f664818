namespace CylaLia.ProcessForce.API.Tools.MRP.Data
{
    /// <summary>Way a quantity moves through an item's stock: In (supply) or Out (demand).</summary>
    public enum Direction
    {
        In,
        Out
    }
}
