// Stand-in for the DlhSoft WPF Gantt list views (DlhSoft.Windows.Controls): a renderer stand-in.
// Each is a plain WPF ListView that shows a manager's entities (tasks, or resources) as rows and
// holds the chart view drawn beside them: GanttChartTaskListView for a task manager (Gantt chart),
// ScheduleChartResourceListView for the resources of a task manager (schedule chart) and
// LoadChartResourceListView likewise (load chart). The rows are on the left, the chart on the right.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DlhSoft.Windows.Data;

namespace DlhSoft.Windows.Controls
{
    public partial class ChartListViewBase<TChart> : ListView where TChart : GanttChartViewBase, new()
    {
        public static readonly DependencyProperty ItemHeightProperty = DependencyProperty.Register(
            "ItemHeight", typeof(double), typeof(ChartListViewBase<TChart>), new PropertyMetadata(22.0, (d, e) => ((ChartListViewBase<TChart>)d).chart.ItemHeight = (double)e.NewValue));
        public static readonly DependencyProperty IsLoadingEntitiesProperty = DependencyProperty.Register(
            "IsLoadingEntities", typeof(bool), typeof(ChartListViewBase<TChart>), new PropertyMetadata(false));

        private readonly TChart chart = new TChart();

        public ChartListViewBase()
        {
            View = new GridView();
            Template = CreateTemplate();
        }

        /// <summary>The rows (with the grid view's headers) on the left, the chart on the right.</summary>
        private static ControlTemplate CreateTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(UniformGrid));
            panel.SetValue(UniformGrid.ColumnsProperty, 2);
            var rows = new FrameworkElementFactory(typeof(ScrollViewer));
            rows.SetResourceReference(FrameworkElement.StyleProperty, GridView.GridViewScrollViewerStyleKey);
            rows.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            panel.AppendChild(rows);
            var chartHost = new FrameworkElementFactory(typeof(ContentControl));
            chartHost.SetBinding(ContentControl.ContentProperty, new Binding("Chart") { RelativeSource = RelativeSource.TemplatedParent });
            panel.AppendChild(chartHost);
            return new ControlTemplate(typeof(ChartListViewBase<TChart>)) { VisualTree = panel };
        }

        /// <summary>The chart drawn beside the rows.</summary>
        public TChart Chart
        {
            get { return chart; }
        }

        public GanttChartViewBase GanttChartViewBase
        {
            get { return chart; }
        }

        public double ItemHeight
        {
            get { return (double)GetValue(ItemHeightProperty); }
            set { SetValue(ItemHeightProperty, value); }
        }

        /// <summary>True while the entities are being (re)built from the manager.</summary>
        public bool IsLoadingEntities
        {
            get { return (bool)GetValue(IsLoadingEntitiesProperty); }
            protected set { SetValue(IsLoadingEntitiesProperty, value); }
        }

        /// <summary>The entities shown, in row order.</summary>
        public IEnumerable LoadedEntities
        {
            get { return ItemsSource ?? Enumerable.Empty<Entity>(); }
        }

        public DateTime TimelinePageStart
        {
            get { return chart.TimelinePageStart; }
            set { chart.TimelinePageStart = value; }
        }

        public DateTime TimelinePageFinish
        {
            get { return chart.TimelinePageFinish; }
            set { chart.TimelinePageFinish = value; }
        }

        /// <summary>The first time shown at the chart's left edge.</summary>
        public DateTime DisplayedTime
        {
            get { return TimelinePageStart; }
            set { chart.ScrollTo(value); }
        }

        /// <summary>The last time on the chart's page.</summary>
        public DateTime DisplayedEndTime
        {
            get { return TimelinePageFinish; }
        }

        public void SetTimelinePage(DateTime start, DateTime finish)
        {
            chart.SetTimelinePage(start, finish);
        }

        /// <summary>Shows the given entities as rows, in the list and in the chart.</summary>
        protected void Load(IEnumerable entities)
        {
            IsLoadingEntities = true;
            ItemsSource = entities;
            chart.ItemsSource = entities;
            IsLoadingEntities = false;
        }

        /// <summary>The time at a horizontal position of the chart.</summary>
        public DateTime GetDateTime(double position)
        {
            return chart.GetDateTime(position);
        }

        /// <summary>Brings the time into view on the chart.</summary>
        public void ScrollTo(DateTime dateTime)
        {
            chart.ScrollTo(dateTime);
        }

        /// <summary>Selects the entity's row and brings it and its start into view (a row that is no entity is ignored).</summary>
        public void ScrollTo(object row)
        {
            var entity = row as Entity;
            if (entity == null)
                return;
            SelectedItem = entity;
            ScrollIntoView(entity);
            chart.ScrollTo(entity);
        }
    }

    /// <summary>A task chart list: its selected task is its selected row.</summary>
    public partial class TaskGanttChart : ChartListViewBase<GanttChartView>
    {
        public Task SelectedTask
        {
            get { return SelectedItem as Task; }
            set { ScrollTo(value); }
        }
    }

    public partial class GanttChartTaskListView : TaskGanttChart
    {
        public static readonly DependencyProperty TaskManagerProperty = DependencyProperty.Register(
            "TaskManager", typeof(TaskManager), typeof(GanttChartTaskListView),
            new PropertyMetadata(null, (d, e) => ((GanttChartTaskListView)d).OnTaskManagerChanged()));

        public TaskManager TaskManager
        {
            get { return (TaskManager)GetValue(TaskManagerProperty); }
            set { SetValue(TaskManagerProperty, value); }
        }

        public GanttChartView GanttChartView
        {
            get { return Chart; }
        }

        /// <summary>The tasks of the manager, in row order.</summary>
        public IEnumerable<Task> ManagedTasks
        {
            get { return TaskManager != null ? (IEnumerable<Task>)TaskManager.Tasks : new Task[0]; }
        }

        public ResourceManager AssignableResourceManager
        {
            get { return TaskManager?.AssignableResourceManager; }
        }

        private void OnTaskManagerChanged()
        {
            if (TaskManager != null)
                Chart.WorkingSchedule = TaskManager.Schedule;
            Load(TaskManager?.Tasks);
        }
    }

    public partial class ResourceChartListViewBase<TChart> : ChartListViewBase<TChart> where TChart : ScheduleChartView, new()
    {
        public static readonly DependencyProperty TaskManagerProperty = DependencyProperty.Register(
            "TaskManager", typeof(TaskManager), typeof(ResourceChartListViewBase<TChart>),
            new PropertyMetadata(null, (d, e) => ((ResourceChartListViewBase<TChart>)d).OnTaskManagerChanged()));

        /// <summary>The task manager whose assignable resources are shown, each with its tasks.</summary>
        public TaskManager TaskManager
        {
            get { return (TaskManager)GetValue(TaskManagerProperty); }
            set { SetValue(TaskManagerProperty, value); }
        }

        public ResourceManager AssignableResourceManager
        {
            get { return TaskManager?.AssignableResourceManager; }
        }

        /// <summary>The row entity of a resource item.</summary>
        public Resource GetEntity(IResourceItem item)
        {
            return AssignableResourceManager?.GetResource(item);
        }

        private void OnTaskManagerChanged()
        {
            Chart.TaskManager = TaskManager;
            Load(AssignableResourceManager?.Resources);
        }
    }

    public partial class ScheduleChartResourceListView : ResourceChartListViewBase<ScheduleChartView>
    {
        public ScheduleChartView ScheduleChartView
        {
            get { return Chart; }
        }
    }

    public partial class LoadChartResourceListView : ResourceChartListViewBase<LoadChartView>
    {
        public LoadChartView LoadChartView
        {
            get { return Chart; }
        }
    }
}
