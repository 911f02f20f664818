/*
 * Internal task kind with three members numbered from zero, so Standard is the default.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Converters {
    internal enum ITaskType
    {
        Standard,
        Milestone,
        Summary
    }
}
