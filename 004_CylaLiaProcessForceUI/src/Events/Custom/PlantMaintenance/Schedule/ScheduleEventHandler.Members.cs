namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Schedule
{
    partial class ScheduleEventHandler
    {
        /// <summary>
        /// The 0-based route template line the template picker was opened for; -1 when none (the
        /// handler's constructors and the picker's return set it so).
        /// </summary>
        private int CurrentTemplateRowNo = -1;
    }
}
