namespace CylaLia.ProcessForce.Scheduling.Settings
{
    /// <summary>Settings of a scheduling run.</summary>
    public class SchedulingSettings
    {
        /// <summary>Whether orders wait for the orders they are related to (a child order before its parent).</summary>
        public bool TakeIntoAccountRelations { get; set; }
    }
}
