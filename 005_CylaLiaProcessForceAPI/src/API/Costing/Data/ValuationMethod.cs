namespace CylaLia.ProcessForce.API.Costing.Data
{
    /// <summary>
    /// An item's valuation method (the item master's EvalSys: S standard, F FIFO, A moving average,
    /// B serial/batch); Default where none is known, FixedPost for a revaluation record made without one.
    /// </summary>
    public enum ValuationMethod
    {
        Default,
        FixedPost,
        ByStandardCost,
        ByFIFOCost,
        ByMovingAverageCost,
        ByBatchNumberCost
    }
}
