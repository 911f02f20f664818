namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning
{
    /// <summary>What an item drawn on the resource-planning timeline is.</summary>
    public enum PlannedItemType
    {
        Task,
        OperationTask,
        Shift,
        TimePeriod,
        DatePointer,
    }
}
