using DlhSoft.Windows.Controls;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>The resource schedule of the planning board (resources with their allocations over time).</summary>
    public partial class ExtendedResource : ScheduleChartResourceListView
    {
    }
}
