using CylaLia.ProcessForce.Scheduling.Settings;

namespace CylaLia.ProcessForce.Scheduling
{
    /// <summary>A scheduling run's settings, as the path calculations read them.</summary>
    public partial class SchedulingContainer
    {
        public SchedulingContainer(bool takeIntoAccountRelations)
        {
            Settings = new SchedulingSettings { TakeIntoAccountRelations = takeIntoAccountRelations };
        }

        public SchedulingSettings Settings { get; private set; }
    }
}
