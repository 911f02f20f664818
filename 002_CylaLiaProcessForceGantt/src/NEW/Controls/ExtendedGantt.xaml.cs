/*
 * Extends a Gantt chart task list view with a set of bindable commands, appearance settings for a
 * resource capacity panel, tooltip styling, and a selected-resource value that follows the task
 * selection. The constructor wires four commands and two event handlers, and it assigns a plain
 * command property. When one task is selected, the view publishes that task's Presentation and the
 * resource of its first assignment. Timeline commands move the visible page by one unit of
 * BaseTimeInterval, and the expand and collapse commands walk ManagedTasks. Many values are
 * registered as attached properties with static Get/Set accessors, so they can also be read from
 * or set on other elements in the visual tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CylaLia.ProcessForce.Gantt.NEW.CustomNotifications;
using CylaLia.ProcessForce.Gantt.NEW.Data.Factories;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;
using CylaLia.ProcessForce.Gantt.NEW.UseFulClasses.Filesystem;
using CylaLia.ProcessForce.Gantt.UI.Base;
using CylaLia.ProcessForce.Gantt.ui.Controls;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using CT = CylaLia.ProcessForce.Scheduling.Library;
namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for ExtendedGantt.xaml
    /// </summary>
    public partial class ExtendedGantt : GanttChartTaskListView
    {
        #region Properties
        /// <summary>
        /// Attached double with no metadata, so any element that never sets it reads the double
        /// default of 0.0 through GetPFTop.
        /// </summary>
        public static readonly DependencyProperty PF_TOP = DependencyProperty.RegisterAttached("PF_TOP", typeof(double), typeof(ExtendedGantt));
        /// <summary>
        /// The four command properties are dependency properties with a null default, so XAML can
        /// bind to them; the constructor fills GoToToday, AddTimeInterval, ExpandAll and
        /// CollapseAll.
        /// </summary>
        public static readonly DependencyProperty GoToTodayProperty = DependencyProperty.Register("GoToToday", typeof(BaseCommand), typeof(ExtendedGantt), new PropertyMetadata(null));
        public static readonly DependencyProperty AddTimeIntervalProperty = DependencyProperty.Register("AddTimeInterval", typeof(BaseCommand), typeof(ExtendedGantt), new PropertyMetadata(null));
        public static readonly DependencyProperty ExpandAllProperty = DependencyProperty.Register("ExpandAll", typeof(BaseCommand), typeof(ExtendedGantt), new PropertyMetadata(null));
        public static readonly DependencyProperty CollapseAllProperty = DependencyProperty.Register("CollapseAll", typeof(BaseCommand), typeof(ExtendedGantt), new PropertyMetadata(null));

        public BaseCommand GoToToday
        {
            get { return (BaseCommand)GetValue(GoToTodayProperty); }
            set { SetValue(GoToTodayProperty, value); }
        }
        public BaseCommand AddTimeInterval
        {
            get { return (BaseCommand)GetValue(AddTimeIntervalProperty); }
            set { SetValue(AddTimeIntervalProperty, value); }
        }
        public BaseCommand ExpandAll
        {
            get { return (BaseCommand)GetValue(ExpandAllProperty); }
            set { SetValue(ExpandAllProperty, value); }
        }
        public BaseCommand CollapseAll
        {
            get { return (BaseCommand)GetValue(CollapseAllProperty); }
            set { SetValue(CollapseAllProperty, value); }
        }


        /// <summary>
        /// Set from ExtendedGantt_SelectionChanged whenever exactly one task item is added to the
        /// selection; other selection changes leave it as it was.
        /// </summary>
        public static readonly DependencyProperty SelectedPresentationProperty = DependencyProperty.Register("SelectedPresentation", typeof(Presentation), typeof(ExtendedGantt), new PropertyMetadata(null));
        public Presentation SelectedPresentation
        {
            get { return (Presentation)GetValue(SelectedPresentationProperty); }
            set { SetValue(SelectedPresentationProperty, value); }
        }

        /// <summary>
        /// Stored as a Resource array rather than a single Resource; the SelectedResource CLR
        /// property and the SetSelectedResource accessor both write this one slot.
        /// </summary>
        public static readonly DependencyProperty SelectedResourceProperty = DependencyProperty.RegisterAttached("SelectedResource", typeof(Resource[]), typeof(ExtendedGantt), new PropertyMetadata(null));
        /// <summary>
        /// The position defaults rise from over (10) to normal (20) to under (30), and the capacity
        /// panel height defaults to 40. Nothing in this class reads these values; only elements
        /// that consume them use them.
        /// </summary>
        public static readonly DependencyProperty NormalAllocationPositionProperty = DependencyProperty.RegisterAttached("NormalAllocationPosition", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)20));

        [Category("Appearance"),Bindable(true)]
        public static readonly DependencyProperty CapacityBackgrundProperty = DependencyProperty.RegisterAttached("CapacityBackgrund", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.BurlyWood));
        public static readonly DependencyProperty OverAllocationPositionProperty = DependencyProperty.RegisterAttached("OverAllocationPosition", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)10));
        public static readonly DependencyProperty UnderAllocationPositionProperty = DependencyProperty.RegisterAttached("UnderAllocationPosition", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)30));
        public static readonly DependencyProperty CapacityPanelHeightProperty = DependencyProperty.RegisterAttached("CapacityPanelHeight", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)40));
        public static readonly DependencyProperty CapacityBackgroundLineWidthProperty = DependencyProperty.RegisterAttached("CapacityBackgroundLineWidth", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)1));
        public static readonly DependencyProperty CapacityBackgroundLineBrushProperty = DependencyProperty.RegisterAttached("CapacityBackgroundLineBrush", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.Black));
        public static readonly DependencyProperty CapacityBorderBrushProperty = DependencyProperty.RegisterAttached("CapacityBorderBrush", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.DarkGray));
        public static readonly DependencyProperty CapacityBorderWidthProperty = DependencyProperty.RegisterAttached("CapacityBorderWidth", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)1));
        public static readonly DependencyProperty CapacityLineBrushProperty = DependencyProperty.RegisterAttached("CapacityLineBrush", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.Red));
        public static readonly DependencyProperty CapacityLineWidthProperty = DependencyProperty.RegisterAttached("CapacityLineWidth", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)1));
        /// <summary>
        /// Registered with Register, not RegisterAttached, so unlike the capacity values around it,
        /// it belongs to this control only and has no static accessors.
        /// </summary>
        public static readonly DependencyProperty YCapacityOffsetProperty = DependencyProperty.Register("YCapacityOffset", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)100));
        public double YCapacityOffset
        {
            get { return (double)GetValue(YCapacityOffsetProperty); }
            set { SetValue(YCapacityOffsetProperty, value); }
        }

        [Category("Appearance"), Bindable(true)]
        public double CapacityLineWidth
        {
            get { return (double)GetValue(ExtendedGantt.CapacityLineWidthProperty); }
            set { SetValue(ExtendedGantt.CapacityLineWidthProperty, value); }
        }

        [Category("Appearance"), Bindable(true)]
        public Brush CapacityBackgroundLineBrush
        {
            get { return (Brush)GetValue(ExtendedGantt.CapacityBackgroundLineBrushProperty); }
            set { SetValue(ExtendedGantt.CapacityBackgroundLineBrushProperty, value); }
        }

        [Category("Appearance"), Bindable(true)]
        public double CapacityBackgroundLineWidth
        {
            get { return (double)GetValue(ExtendedGantt.CapacityBackgroundLineWidthProperty); }
            set { SetValue(ExtendedGantt.CapacityBackgroundLineWidthProperty, value); }
        }

        [Category("Appearance"), Bindable(true)]
        public double CapacityBorderWidth
        {
            get { return (double)GetValue(ExtendedGantt.CapacityBorderWidthProperty); }
            set { SetValue(CapacityBorderWidthProperty, value); }
        }

        [Category("Appearance"), Bindable(true)]
        public Brush CapacityBorderBrush
        {
            get { return (Brush)GetValue(ExtendedGantt.CapacityBorderBrushProperty); }
            set { SetValue(ExtendedGantt.CapacityBorderBrushProperty, value); }
        }
        [Category("Appearance"), Bindable(true)]
        public Brush CapacityLineBrush
        {
            get { return (Brush)GetValue(ExtendedGantt.CapacityLineBrushProperty); }
            set { SetValue(ExtendedGantt.CapacityLineBrushProperty, value); }
        }
        [Category("Appearance"), Bindable(true)]
        public Brush CapacityBackgrund
        {
            get { return (Brush)GetValue(ExtendedGantt.CapacityBackgrundProperty); }
            set { SetValue(ExtendedGantt.CapacityBackgrundProperty, value); }
        }
        [Category("Appearance"), Bindable(true)]
        public double OverAllocationPosition
        {
            get { return (double)GetValue(ExtendedGantt.OverAllocationPositionProperty); }
            set { SetValue(ExtendedGantt.OverAllocationPositionProperty, value); }
        }
        [Category("Appearance"), Bindable(true)]
        public double NormalAllocationPosition
        {
            get { return (double)GetValue(ExtendedGantt.NormalAllocationPositionProperty); }
            set { SetValue(ExtendedGantt.NormalAllocationPositionProperty, value); }
        }
        /// <summary>
        /// Exposes the array-valued attached property as a single Resource. Setting r stores a
        /// one-element array [r], and setting null stores null.
        /// </summary>
        [Category("Appearance"), Bindable(true)]
        public Resource SelectedResource
        {
            // Returns the first element, or null when the stored array is null or empty, so a
            // zero-length array reads the same as no selection.
            get
            {
                Resource[] resources = (Resource[])GetValue(ExtendedGantt.SelectedResourceProperty);
                return resources != null && resources.Length > 0 ? resources[0] : null;
            }
            set { SetValue(ExtendedGantt.SelectedResourceProperty, value == null ? null : new Resource[] { value }); }
        }
        [Category("Appearance"), Bindable(true)]
        public double UnderAllocationPosition
        {
            get { return (double)GetValue(ExtendedGantt.UnderAllocationPositionProperty); }
            set { SetValue(ExtendedGantt.UnderAllocationPositionProperty, value); }
        }
        [Category("Appearance"), Bindable(true)]
        public double CapacityPanelHeight
        {
            get { return (double)GetValue(ExtendedGantt.CapacityPanelHeightProperty); }
            set { SetValue(ExtendedGantt.CapacityPanelHeightProperty, value); }
        }
        #region ToolTip properties

        /// <summary>
        /// Tooltip settings use defaults of visible, a light gray content background, a border
        /// thickness of 1, a gray border and a light blue header.
        /// </summary>
        public static readonly DependencyProperty IsToolTipVisibleProperty = DependencyProperty.Register("IsToolTipVisible", typeof(bool), typeof(ExtendedGantt), new PropertyMetadata(true));
        public bool IsToolTipVisible
        {
            get { return (bool)GetValue(IsToolTipVisibleProperty); }
            set { SetValue(IsToolTipVisibleProperty, value); }
        }
        public static readonly DependencyProperty ToolTipContentBackgroundProperty = DependencyProperty.Register("ToolTipContentBackground", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.LightGray));
        public Brush ToolTipContentBackground
        {
            get { return (Brush)GetValue(ToolTipContentBackgroundProperty); }
            set { SetValue(ToolTipContentBackgroundProperty, value); }
        }
        public static readonly DependencyProperty ToolTipBorderThicknessProperty = DependencyProperty.Register("ToolTipBorderThickness", typeof(double), typeof(ExtendedGantt), new PropertyMetadata((double)1));
        public double ToolTipBorderThickness
        {
            get { return (double)GetValue(ToolTipBorderThicknessProperty); }
            set { SetValue(ToolTipBorderThicknessProperty, value); }
        }

        /// <summary>
        /// The property is registered as a Brush, but the CLR wrapper below exposes it as a Color,
        /// so XAML and code see different types for the same value.
        /// </summary>
        public static readonly DependencyProperty ToolTipBorderColorProperty = DependencyProperty.Register("ToolTipBorderColor", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.Gray));
        public Color ToolTipBorderColor
        {
            get
            {
                // Only a SolidColorBrush has one color to return; a gradient or other brush, or
                // null, yields default(Color), whose channels are all zero.
                SolidColorBrush brush = GetValue(ToolTipBorderColorProperty) as SolidColorBrush;
                return brush != null ? brush.Color : default(Color);
            }
            // Each set wraps the color in a new SolidColorBrush, so reading it back through the
            // getter returns the same Color.
            set { SetValue(ToolTipBorderColorProperty, new SolidColorBrush(value)); }
        }

        public static readonly DependencyProperty ToolTipHeaderBackgroundProperty = DependencyProperty.Register("ToolTipHeaderBackground", typeof(Brush), typeof(ExtendedGantt), new PropertyMetadata(Brushes.LightBlue));
        public Brush ToolTipHeaderBackground
        {
            get { return (Brush)GetValue(ToolTipHeaderBackgroundProperty); }
            set { SetValue(ToolTipHeaderBackgroundProperty, value); }
        }

        #endregion
        /// <summary>
        /// Chooses the step AddTime uses: Day moves by 1 day, Week by 7 days, Month by 1 calendar
        /// month. The default is Week.
        /// </summary>
        public static readonly DependencyProperty BaseTimeIntervalProperty = DependencyProperty.Register("BaseTimeInterval", typeof(TimeScaleType), typeof(ExtendedGantt), new PropertyMetadata(TimeScaleType.Week));
        public TimeScaleType BaseTimeInterval
        {
            get { return (TimeScaleType)GetValue(BaseTimeIntervalProperty); }
            set { SetValue(BaseTimeIntervalProperty, value); }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run before GanttChartView is read, because the template parts
        /// it creates are not available until then.
        /// </summary>
        public ExtendedGantt()
        {
            this.InitializeComponent();
            this.GoToToday = new BaseCommand(GoToday);
            this.AddTimeInterval = new BaseCommand(AddTime);
            // Both handlers are attached once per instance and never detached, so they remain
            // active for as long as the control lives.
            this.SelectionChanged += ExtendedGantt_SelectionChanged;
            this.GanttChartView.MouseDoubleClick += GanttChartViewBase_MouseDoubleClick;
            this.ShowTask = new BaseCommand(ExecShowTask);
            this.ExpandAll = new BaseCommand(ExecExpandAll);
            this.CollapseAll = new BaseCommand(ExecCollapseAll);
        }

        private void cv_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    break;
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
            }
        }

        #region Commands
        /// <summary>
        /// Executed with a Task as parameter; it scrolls the view so that task comes into sight.
        /// </summary>
        public BaseCommand ShowTask { get; set; }
        private void ExecShowTask(object param)
        {
            // A parameter that is not a Task makes this cast throw. ExecShowTask has no try/catch,
            // unlike the other command handlers.
            Task searchedTask = (Task)param;
            this.ScrollTo(searchedTask);
        }
        #endregion
        private void GanttChartViewBase_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            
        }
        /// <summary>
        /// Keeps SelectedPresentation and the selected resource in step with the current task
        /// selection, and logs and swallows any exception so a selection change never propagates an
        /// error.
        /// </summary>
        private void ExtendedGantt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {

                // Exactly one added item drives the update; any other count, whether zero items or
                // several at once, clears the selected resource.
                if (e.AddedItems.Count == 1)
                {
                    // When a single non-task item is added, neither SelectedPresentation nor the
                    // resource is changed.
                    if (e.AddedItems[0] is ITaskItem)
                    {
                        IPFTaskItem task = (IPFTaskItem)e.AddedItems[0];



                        // The item is read through IPFTaskItem after the ITaskItem check, so only
                        // its Presentation and Assignments members are used.
                        this.SelectedPresentation = task.Presentation;



                        // Only the first assignment counts. A task with two resources assigned
                        // shows the resource of whichever assignment Assignments yields first.
                        if (task.Assignments.Count() > 0)
                        {
                            IResourceItem resource = task.Assignments.First().ResourceItem;
                            // The assignment's resource item is mapped to a Resource through
                            // AssignableResourceManager and wrapped in a one-element array,
                            // matching the shape the SelectedResource getter expects.
                            ExtendedGantt.SetSelectedResource(this, new Resource[] { this.AssignableResourceManager.GetResource(resource) });
                        }
                        else
                        {
                            // A task with no assignments clears the resource, so the previous
                            // task's resource does not remain selected.
                            ExtendedGantt.SetSelectedResource(this, null);
                        }
                    }
                }
                else
                {
                    ExtendedGantt.SetSelectedResource(this, null);
                }

                

            }
            catch (Exception ex)
            {
                // Logged under the fixed label "ExtendedResource" rather than the exception
                // message that the other handlers pass.
                ExceptionHanlder.AddErrorToEventLog("ExtendedResource", ex);
            }
        }
        /// <summary>
        /// Ignores its parameter; the command scrolls the chart part to today at local midnight.
        /// </summary>
        private void GoToday(object parameter)
        {
            try
            {
                this.GanttChartViewBase.ScrollTo(DateTime.Today);
            }
            catch (Exception e)
            {

                ExceptionHanlder.AddErrorToEventLog(e.Message, e);
            }


        }
        /// <summary>
        /// Grows the visible timeline page at one edge by one BaseTimeInterval unit and never
        /// shrinks it. Any exception, including a parameter that cannot be cast to string, is
        /// logged.
        /// </summary>
        private void AddTime(object parameter)
        {
            try
            {
                // Only the exact string "start" moves the start edge; null or any other value
                // takes the else branch and moves the finish edge.
                if (((string)parameter) == "start")
                {
                    // With Week, a page running from day S to day F becomes S−7 to F, so a 10-day
                    // page turns into 17 days while the finish stays put.
                    switch (BaseTimeInterval)
                    {
                        case TimeScaleType.Day:
                            SetTimelinePage(TimelinePageStart.AddDays(-1), TimelinePageFinish);
                            break;
                        case TimeScaleType.Week:
                            SetTimelinePage(TimelinePageStart.AddDays(-7), TimelinePageFinish);
                            break;
                        case TimeScaleType.Month:
                            SetTimelinePage(TimelinePageStart.AddMonths(-1), TimelinePageFinish);
                            break;
                        // Any other TimeScaleType leaves the page unchanged without an error.
                        default:
                            break;
                    }
                }
                else
                {
                    // With Month, AddMonths keeps the day of month where it can; a finish on the
                    // 31st moves to the last day of a shorter next month.
                    switch (BaseTimeInterval)
                    {
                        case TimeScaleType.Day:
                            SetTimelinePage(TimelinePageStart, TimelinePageFinish.AddDays(1));
                            break;
                        case TimeScaleType.Week:
                            SetTimelinePage(TimelinePageStart, TimelinePageFinish.AddDays(7));
                            break;
                        case TimeScaleType.Month:
                            SetTimelinePage(TimelinePageStart, TimelinePageFinish.AddMonths(1));
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHanlder.AddErrorToEventLog(e.Message, e);
            }
        }
        #region Expand/Collapes Methods
        /// <summary>
        /// Expands every node in ManagedTasks that reports CanExpand; entities that are not Node,
        /// and nodes that cannot expand, are skipped.
        /// </summary>
        private void ExecExpandAll(object parameter)
        {
            try
            {
                // Iterates ManagedTasks directly, so changing IsExpanded must not alter that
                // collection during the loop; if it does, the loop throws and the error is logged
                // partway.
                foreach (Entity entity in ManagedTasks)
                {
                    if (entity is Node node && node.CanExpand)
                    {
                        node.IsExpanded = true;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHanlder.AddErrorToEventLog(e.Message, e);
            }
        }
        /// <summary>
        /// Mirror of ExecExpandAll: it checks CanCollapse instead of CanExpand and sets IsExpanded
        /// to false.
        /// </summary>
        private void ExecCollapseAll(object parameter)
        {
            try
            {
                foreach (Entity entity in ManagedTasks)
                {
                    if (entity is Node node && node.CanCollapse)
                    {
                        node.IsExpanded = false;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHanlder.AddErrorToEventLog(e.Message, e);
            }
        }
        #endregion
        #region Attached members
        /// <summary>
        /// Collects the fields of a type and of all its base types by recursing through BaseType
        /// until it reaches null, which happens after object. A null input returns an empty
        /// sequence.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
                return Enumerable.Empty<FieldInfo>();

            // DeclaredOnly makes each level return just its own fields, so a public inherited
            // field is not listed twice when the recursion reaches the base type that declares it.
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic |
                                 BindingFlags.Static | BindingFlags.Instance |
                                 BindingFlags.DeclaredOnly;
            // Fields of the most derived type come first, then each ancestor in turn, ending with
            // those of object.
            return t.GetFields(flags).Concat(GetAllFields(t.BaseType));
        }
        /// <summary>
        /// Static accessor pair for the PF_TOP attached value; it works on any DependencyObject,
        /// not only on ExtendedGantt.
        /// </summary>
        public static void SetPFTop(DependencyObject de, double value)
        {
            de.SetValue(ExtendedGantt.PF_TOP, value);
        }
        /// <summary>
        /// The second argument is not used; the value comes only from PF_TOP on the given object.
        /// </summary>
        public static double GetPFTop(DependencyObject de, double value)
        {
            return (double)de.GetValue(ExtendedGantt.PF_TOP);
        }
        /// <summary>
        /// Reads and writes the CapacityPanelHeight value under the accessor name
        /// ResourcePanelHeight, so code that calls these sees the same value as the
        /// CapacityPanelHeight property.
        /// </summary>
        public static double GetResourcePanelHeight(DependencyObject obj)
        {
            return (double)obj.GetValue(CapacityPanelHeightProperty);
        }

        public static void SetResourcePanelHeight(DependencyObject obj, double value)
        {
            obj.SetValue(CapacityPanelHeightProperty, value);
        }
        /// <summary>
        /// The allocation position accessors let child elements carry their own over, normal and
        /// under positions instead of the control's defaults.
        /// </summary>
        public static double GetUnderAllocationPosition(DependencyObject obj)
        {
            return (double)obj.GetValue(UnderAllocationPositionProperty);
        }

        public static void SetUnderAllocationPosition(DependencyObject obj, double value)
        {
            obj.SetValue(UnderAllocationPositionProperty, value);
        }
        public static double GetNormalAllocationPosition(DependencyObject obj)
        {
            return (double)obj.GetValue(NormalAllocationPositionProperty);
        }

        public static void SetNormalAllocationPosition(DependencyObject obj, double value)
        {
            obj.SetValue(NormalAllocationPositionProperty, value);
        }
        public static double GetOverAllocationPosition(DependencyObject obj)
        {
            return (double)obj.GetValue(OverAllocationPositionProperty);
        }
        public static void SetOverAllocationPosition(DependencyObject obj, double value)
        {
            obj.SetValue(OverAllocationPositionProperty, value);
        }
        /// <summary>
        /// Returns the raw array, which may be null or empty; the SelectedResource CLR property is
        /// the single-resource view of this value.
        /// </summary>
        public static Resource[] GetSelectedResource(DependencyObject obj)
        {
            return (Resource[])obj.GetValue(ExtendedGantt.SelectedResourceProperty);
        }

        /// <summary>
        /// Called by the selection handler with either a one-element array or null; any array
        /// length is accepted here.
        /// </summary>
        public static void SetSelectedResource(DependencyObject obj, Resource[] value)
        {
            obj.SetValue(ExtendedGantt.SelectedResourceProperty, value);
        }
        /// <summary>
        /// The brush and width accessors below read and write the same capacity appearance slots
        /// that the instance properties above expose.
        /// </summary>
        public static Brush GetCapacityBackgrund(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CapacityBackgrundProperty);
        }

        public static void SetCapacityBackgrund(DependencyObject obj, Brush value)
        {
            obj.SetValue(CapacityBackgrundProperty, value);
        }
        public static Brush GetCapacityLineBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CapacityLineBrushProperty);
        }

        public static void SetCapacityLineBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(CapacityLineBrushProperty, value);
        }
        public static Brush GetCapacityBorderBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CapacityBorderBrushProperty);
        }

        public static void SetCapacityBorderBrush(DependencyObject obj, Brushes value)
        {
            obj.SetValue(CapacityBorderBrushProperty, value);
        }
        /// <summary>
        /// Border width defaults to 1 and is read back as a double; the stored value is not checked
        /// for range.
        /// </summary>
        public static double GetCapacityBorderWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(CapacityBorderWidthProperty);
        }
        public static void SetCapacityBorderWidth(DependencyObject obj, double value)
        {
            obj.SetValue(CapacityBorderWidthProperty, value);
        }
        /// <summary>
        /// Background line width and brush default to 1 and black.
        /// </summary>
        public static double GetCapacityBackgroundLineWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(CapacityBackgroundLineWidthProperty);
        }

        public static void SetCapacityBackgroundLineWidth(DependencyObject obj, double value)
        {
            obj.SetValue(CapacityBackgroundLineWidthProperty, value);
        }
        /// <summary>
        /// The cast to Brush expects the stored value to be a Brush or null.
        /// </summary>
        public static Brush GetCapacityBackgroundLineBrush(DependencyObject obj)
        {
            return (Brush)obj.GetValue(CapacityBackgroundLineBrushProperty);
        }

        public static void SetCapacityBackgroundLineBrush(DependencyObject obj, Brush value)
        {
            obj.SetValue(CapacityBackgroundLineBrushProperty, value);
        }
        /// <summary>
        /// Capacity line width defaults to 1 and pairs with CapacityLineBrush, which defaults to
        /// red.
        /// </summary>
        public static double GetCapacityLineWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(CapacityLineWidthProperty);
        }

        public static void SetCapacityLineWidth(DependencyObject obj, double value)
        {
            obj.SetValue(CapacityLineWidthProperty, value);
        }
        #endregion
    }
}
