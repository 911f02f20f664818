namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    /// <summary>
    /// How the chart opens (GantXControl.InitializeWithOpenedResourcePlanningBoard): the resource
    /// planning board first or not, the default time period, whether resource information shows.
    /// </summary>
    public class GanttInitialParameters
    {
        public bool InitializePlanningBoardFirst { get; set; }

        public string TimePeriod { get; set; }

        public bool IsResourceInformationVisible { get; set; }
    }
}
