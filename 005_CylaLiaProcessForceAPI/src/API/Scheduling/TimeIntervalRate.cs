using System;
using CylaLia.ProcessForce.Scheduling.Model;

namespace CylaLia.ProcessForce.API.Scheduling
{
    /// <summary>
    /// A span of time a resource is reserved, with the number of resources it takes (the load
    /// report's reserved run and setup times; written from its callers).
    /// </summary>
    public class TimeIntervalRate : TimeInterval
    {
        public TimeIntervalRate(DateTime fromDate, DateTime toDate, double rate) : base(fromDate, toDate, string.Empty)
        {
            Rate = rate;
        }

        public double Rate { get; set; }
    }
}
