/*
 * Registers one license string with each of the DlhSoft Gantt, schedule, load, PERT and
 * data-manager classes that this partial user control draws on.
 */
namespace CylaLia.ProcessForce.Gantt.NEW.Controls.WinForms
{
    using DlhSoft.Windows.Data.Licensing;
    using DlhSoft.Windows.Controls.Pert.Licensing;
    using System.Windows.Forms;

    public partial class GantXControl : UserControl
    {
        /// <summary>
        /// Static, so it acts only on type-level licensing state and needs no control instance; all
        /// eighteen calls pass the same string.
        /// </summary>
        private static void DLHLicencesApply()
        {
            // The first eleven calls license the chart, list and schedule-definition views; their
            // namespace is not imported above, so each is written with its full name.
            DlhSoft.Windows.Controls.Licensing.GanttChartTaskListView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.GanttChartView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.LoadChartResourceListView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.LoadChartView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.ResourceGanttChartViewBase.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.ResourceListView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.ScheduleChartResourceListView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.ScheduleChartView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.ScheduleDefinitionView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.TaskGanttChartViewBase.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Licensing.TaskListView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            // These five license the data-layer managers for resources, tasks, assignments,
            // predecessors and schedule definitions, apart from the views that show them.
            DlhSoft.Windows.Data.Licensing.ResourceManager.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Data.Licensing.TaskManager.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Data.Licensing.AssignmentManager.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Data.Licensing.PredecessorManager.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Data.Licensing.ScheduleDefinitionManager.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            // The last two license the PERT chart and network diagram views from the Pert
            // namespace.
            DlhSoft.Windows.Controls.Pert.Licensing.PertChartView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
            DlhSoft.Windows.Controls.Pert.Licensing.NetworkDiagramView.SetLicense("<DLHSOFT_LICENSE_PLACEHOLDER>");
        }
    }
}
