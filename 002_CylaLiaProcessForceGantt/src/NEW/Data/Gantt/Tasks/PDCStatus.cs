/*
 * Status with explicit values 0, 1 and 2, so a default value is None.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    public enum PDCStatus
    {
        None = 0,
        Assigned = 1,
        Working = 2
    }
}
