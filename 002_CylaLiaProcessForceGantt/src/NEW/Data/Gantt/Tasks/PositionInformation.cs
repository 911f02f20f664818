/*
 * Bit flags that can be combined: for example, Before | After gives 5, and None is 0.
 */
using System;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    [Flags]
    public enum PositionInformation
    {
        None = 0,
        Before = 0x1,
        Current = 0x2,
        After = 0x4
    }
}
