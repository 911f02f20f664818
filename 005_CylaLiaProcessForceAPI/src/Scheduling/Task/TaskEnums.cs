namespace CylaLia.ProcessForce.Scheduling.Task
{
    /// <summary>Status of a scheduled resource allocation (the values the Gantt and the add-on read).</summary>
    public enum TaskStatus
    {
        New,
        Planned,
        NotStarted,
        Scheduling,
        ReadyToNormalize,
        Normalized,
        Optimized,
        Confirmed,
        ReleasedForPlanning,
        PlannedForMES,
        ReadyForWarehouse,
        NotCompleted,
        PartialyCompleted,
        Suspended,
        Inactive,
        Closed,
        Canceled,
    }

    /// <summary>Edit state of a task in the exchange data (what the save writes back).</summary>
    public enum TaskState
    {
        Active,
        Inserted,
        Deleted,
        Splited,
        ToBePlanned,
    }
}

namespace CylaLia.ProcessForce.Scheduling.Task.Realtions
{
    /// <summary>How an operation is tied to its predecessors.</summary>
    public enum RelationType
    {
        None,
        Normal,
        Parallel,
        Sequential,
        FirstFinished,
        Overlay,
        FinishStart,
        StartStart,
        StartFinish,
        FinishFinish,
        EndStart,
        SequenceOnSameResource,
        OperationOverlay,
        Finish_Finish = FinishFinish,
    }
}
