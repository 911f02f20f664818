using System.Collections.Generic;
using System.Windows;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// The resource schedule of the planning board (resources with their allocations over time):
    /// its selected allocations, and the preview rectangle shown while an allocation is dragged
    /// onto another resource (where it would land, and whether it may).
    /// </summary>
    public partial class ExtendedResource : ScheduleChartResourceListView
    {
        public static readonly DependencyProperty ComputedTemporaryRectangleProperty = DependencyProperty.Register(
            "ComputedTemporaryRectangle", typeof(Rect), typeof(ExtendedResource), new PropertyMetadata(default(Rect)));
        public static readonly DependencyProperty ComputedIsTemporaryRectangleVisibleProperty = DependencyProperty.Register(
            "ComputedIsTemporaryRectangleVisible", typeof(bool), typeof(ExtendedResource), new PropertyMetadata(false));
        public static readonly DependencyProperty ComputedIsTemporaryRectangleEnabledProperty = DependencyProperty.Register(
            "ComputedIsTemporaryRectangleEnabled", typeof(bool), typeof(ExtendedResource), new PropertyMetadata(false));
        public static readonly DependencyProperty ComputedIsTemporaryAddModeProperty = DependencyProperty.Register(
            "ComputedIsTemporaryAddMode", typeof(bool), typeof(ExtendedResource), new PropertyMetadata(false));
        public static readonly DependencyProperty SelectedTaskProperty = DependencyProperty.Register(
            "SelectedTask", typeof(IPFTaskItem), typeof(ExtendedResource), new PropertyMetadata(null));

        /// <summary>Where the dragged allocation would land.</summary>
        public Rect ComputedTemporaryRectangle
        {
            get { return (Rect)GetValue(ComputedTemporaryRectangleProperty); }
            set { SetValue(ComputedTemporaryRectangleProperty, value); }
        }

        public bool ComputedIsTemporaryRectangleVisible
        {
            get { return (bool)GetValue(ComputedIsTemporaryRectangleVisibleProperty); }
            set { SetValue(ComputedIsTemporaryRectangleVisibleProperty, value); }
        }

        /// <summary>Whether the allocation may be dropped where it is.</summary>
        public bool ComputedIsTemporaryRectangleEnabled
        {
            get { return (bool)GetValue(ComputedIsTemporaryRectangleEnabledProperty); }
            set { SetValue(ComputedIsTemporaryRectangleEnabledProperty, value); }
        }

        /// <summary>Whether the drop adds the resource instead of moving the allocation.</summary>
        public bool ComputedIsTemporaryAddMode
        {
            get { return (bool)GetValue(ComputedIsTemporaryAddModeProperty); }
            set { SetValue(ComputedIsTemporaryAddModeProperty, value); }
        }

        /// <summary>The allocation row selected on the chart.</summary>
        public IPFTaskItem SelectedTask
        {
            get { return (IPFTaskItem)GetValue(SelectedTaskProperty); }
            set { SetValue(SelectedTaskProperty, value); }
        }

        /// <summary>The allocations selected together (a drag moves them all).</summary>
        public List<Task> SelectedTasks { get; } = new List<Task>();

        /// <summary>The resources the dragged allocation may move to (the model's answer from the add-on).</summary>
        public ManufacturingOrderResources[] AlternativeResources
        {
            get { return (DataContext as GantModel)?.AlternativeResources; }
        }

        /// <summary>The resources shown.</summary>
        public ResourceManager ResourceManager
        {
            get { return AssignableResourceManager; }
        }

        /// <summary>Draws the rows again, so their brushes follow the alternatives now allowed.</summary>
        public void RefreshExternalBrush()
        {
            Items.Refresh();
        }
    }
}
