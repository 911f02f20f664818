namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData
{
    /// <summary>
    /// Values start at one; zero is not a defined resource type.
    /// </summary>
    public enum ResourceType
    {
        Machine = 1,
        Labour = 2,
        Tool = 3,
        Subcontractor = 4,
        PartsInfinite = 5,
        Warehouse = 6,
    }

    /// <summary>
    /// Values run from 1 to 6 in lifecycle order; reordering changes the numbers.
    /// </summary>
    public enum ManufacturingOrderStatus
    {
        NotScheduled = 1,
        Scheduled,
        Released,
        Started,
        Finished,
        Closed
    }

    /// <summary>
    /// Fixed kinds ignore quantity, per-piece kinds scale time with it, and pieces-per kinds divide
    /// quantity by the rate.
    /// </summary>
    public enum RateType
    {
        FixedSeconds = 1,
        FixedMinutes,
        FixedHours,
        SecondsPerPiece,
        MinutesPerPiece,
        HoursPerPiece,
        PiecesPerSecond,
        PiecesPerMinute,
        PiecesPerHour,
    }

    /// <summary>
    /// Whose times an operation of the exchange carries: Internal (the default, every routing
    /// operation the add-on sends) or External.
    /// </summary>
    public enum OperationType
    {
        Internal,
        External,
    }
}
