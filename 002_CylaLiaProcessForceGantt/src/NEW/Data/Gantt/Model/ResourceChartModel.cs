namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class ResourceChartModel
    {
    }
}
