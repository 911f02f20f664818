using System;

namespace CylaLia.ProcessForce.Scheduling.Model
{
    /// <summary>A span of time a resource is taken, with the name of what takes it.</summary>
    public class TimeInterval
    {
        public TimeInterval(DateTime fromDate, DateTime toDate, string name)
        {
            FromDate = fromDate;
            ToDate = toDate;
            Name = name;
        }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public string Name { get; set; }

        public TimeSpan Duration
        {
            get { return ToDate - FromDate; }
        }

        /// <summary>Throws when the interval ends before it starts.</summary>
        public void Validate()
        {
            if (ToDate < FromDate)
            {
                throw new ArgumentException(string.Format("The time interval of {0} ends ({1}) before it starts ({2}).", Name, ToDate, FromDate));
            }
        }
    }
}
