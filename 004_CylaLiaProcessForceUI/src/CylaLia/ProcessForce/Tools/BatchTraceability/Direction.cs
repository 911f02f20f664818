/*
 * Trace direction: both ways, forward or backward; Both is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.BatchTraceability
{
    internal enum Direction
    {
        Both,
        Forward,
        Backward
    }
}
