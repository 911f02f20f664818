/*
 * Two enums, ProcessForceDragRole and TimeLineRole, both numbered from zero in declaration order.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public enum ProcessForceDragRole
    {
        UpdateStart,
        UpdateSetup,
        UpdateQueue,
        UpdateStock,
        UpdateRun,
    }
    public enum TimeLineRole
    {
        Position,
        SelectedStart,
        SelectedFinish,
        Ghost
    }
}
