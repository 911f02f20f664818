namespace CylaLia.ProcessForce.API.Queries.Scheduling
{
    /// <summary>
    /// A resource's time in one period of the scheduling board's load report (its available time
    /// from its calendar, or its time taken by the orders in the database), in minutes for one
    /// resource and for all the resources the line or the resource counts (written from its callers).
    /// </summary>
    public class Avalibility
    {
        public Avalibility(double minutes, double minutesOfAllResources)
        {
            Minutes = minutes;
            MinutesOfAllResources = minutesOfAllResources;
        }

        public double Minutes { get; set; }

        public double MinutesOfAllResources { get; set; }

        /// <summary>The minutes, counting the number of resources when the report asks for it.</summary>
        public double GetMinutes(bool considerNrOfResource)
        {
            return considerNrOfResource ? MinutesOfAllResources : Minutes;
        }
    }
}
