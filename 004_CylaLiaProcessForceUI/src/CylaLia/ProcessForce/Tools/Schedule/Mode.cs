/*
 * Scheduling modes: semi-creation add, semi-creation update, or preview; SemiCreationAdd is the
 * zero default.
 */
namespace CylaLia.ProcessForce.Tools.Schedule
{
    public enum Mode
    {
        SemiCreationAdd,
        SemiCreationUpdate,
        Preview
    }
}
