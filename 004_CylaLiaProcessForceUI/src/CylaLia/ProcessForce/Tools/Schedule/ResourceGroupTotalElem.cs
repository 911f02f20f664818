/*
 * Holds a resource group's summed and available time spans, a ratio and an element count.
 */
using System;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    public class ResourceGroupTotalElem
    {
        public TimeSpan sumTimeSpan { get; set; }
        public TimeSpan availabilityTimeSpan { get; set; }
        public double Ratio { get; set; }
        public int ElemCount { get; set; }
    }
}
