namespace CylaLia.ProcessForce.UI.Forms.Custom.GanttChart
{
    /// <summary>Constants of the Gantt chart's data preparer (GantDataPreparer imports it statically).</summary>
    internal static class PfConstant
    {
    }
}
