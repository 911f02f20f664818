/*
 * Two relation kinds, with Tool as zero and therefore the default, followed by Operation.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    public enum RelInfoType
    {
        Tool = 0,
        Operation,
    }
}
