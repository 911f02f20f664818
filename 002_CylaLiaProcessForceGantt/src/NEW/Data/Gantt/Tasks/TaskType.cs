namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    /// <summary>
    /// Numbers are explicit, so keep them when adding kinds.
    /// </summary>
    public enum TaskType
    {
        MOR = 0,
        Operation = 1,
        Resource = 2,
        Milestone = 3,
        MaintenanceOrder = 4,
    }
}
