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
        // Other names under which the code reads the manufacturing order (summary) row it sets as MOR.
        ManufacturingOrder = MOR,
        MO_Summary = MOR,
        // Kinds the code reads (shown on the chart) but no code of this part creates.
        Order = 5,
        ManufacturingOrderFake = 6,
    }
}
