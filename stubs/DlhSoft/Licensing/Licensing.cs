// Stand-in for the DlhSoft component licensing calls the add-on makes before it uses the charts
// (DlhSoft.Windows.Controls.Licensing, DlhSoft.Windows.Data.Licensing). The stand-in is no licensed
// component: SetLicense keeps the key it is given and checks nothing; no chart reads it.
namespace DlhSoft.Windows.Controls.Licensing
{
    public abstract partial class LicenseHolder
    {
        public static string Key { get; private set; }

        public static void SetLicense(string key)
        {
            Key = key;
        }
    }

    public sealed class GanttChartTaskListView : LicenseHolder { }
    public sealed class GanttChartView : LicenseHolder { }
    public sealed class LoadChartResourceListView : LicenseHolder { }
    public sealed class LoadChartView : LicenseHolder { }
    public sealed class ResourceGanttChartViewBase : LicenseHolder { }
    public sealed class ResourceListView : LicenseHolder { }
    public sealed class ScheduleChartResourceListView : LicenseHolder { }
    public sealed class ScheduleChartView : LicenseHolder { }
    public sealed class ScheduleDefinitionView : LicenseHolder { }
    public sealed class TaskGanttChartViewBase : LicenseHolder { }
    public sealed class TaskListView : LicenseHolder { }
}

namespace DlhSoft.Windows.Data.Licensing
{
    public sealed class ResourceManager : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
    public sealed class TaskManager : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
    public sealed class AssignmentManager : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
    public sealed class PredecessorManager : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
    public sealed class ScheduleDefinitionManager : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
}
