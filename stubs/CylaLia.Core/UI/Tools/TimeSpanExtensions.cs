// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a time span times a factor (the load report's time taken by a number of resources).

using System;

namespace CylaLia.Core.UI.Tools
{
    public static class TimeSpanExtensions
    {
        public static TimeSpan Multiply(this TimeSpan span, double factor)
        {
            return TimeSpan.FromTicks((long)Math.Round(span.Ticks * factor));
        }
    }
}
