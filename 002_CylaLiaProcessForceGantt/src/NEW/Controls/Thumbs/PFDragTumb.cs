/*
 * Thumb on a task assignment bar in a schedule chart that lets the user drag the assignment onto
 * another resource row. On drag start it finds the ScheduleChartView and its
 * "PART_ItemsControlHost" items control, and records the thumb's size, its horizontal origin and
 * the source resource. If the task may move, it also loads the model's alternative resources on a
 * background task and shows a temporary rectangle. Each drag delta auto-scrolls near the edges and
 * hit-tests the row under the mouse. When that row is an allowed alternative, it sizes and places
 * the ExtendedResource's temporary rectangle. On release it applies the new allocation, registers
 * a TaskAllocationCommand, clears the alternatives and refreshes; each handler logs its
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using DlhSoft.HierarchicalData;
using DlhSoft.ProjectData;
using DlhSoft.ProjectData.GanttChart.Controls;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public class PFDragTumb : Thumb
    {
        /// <summary>
        /// Backs OverResource, the code of the resource row under the cursor during a drag; it is
        /// empty by default and reset at drag start.
        /// </summary>
        public static readonly DependencyProperty overResourceProperty
            = DependencyProperty.Register("OverResource", typeof(string), typeof(PFDragTumb),
                new PropertyMetadata(string.Empty));


        public PFDragTumb()
        {
        }

        /// <summary>
        ///     scrolluje chart w poziomie
        /// </summary>
        private static void EnsureAutoScroll(DlhSoft.Windows.Controls.GanttChartViewBase ganttChartViewBase)
        {
            // The first ScrollViewer and the first ItemsControl inside the chart are used; if
            // either is missing, nothing scrolls.
            var ganttChartView =
                ganttChartViewBase.FindVisualChildren<ScrollViewer>()
                    .FirstOrDefault();
            if (ganttChartView == null) return;
            var itemsControl = ganttChartViewBase.FindVisualChildren<ItemsControl>().FirstOrDefault();
            if (itemsControl == null) return;
            if (itemsControl != null)
            {
                var mousePosition = Mouse.GetPosition(itemsControl);
                // The mouse position relative to the items control is shifted by the current
                // scroll offsets, so it is compared against the visible viewport.
                mousePosition.Offset(-ganttChartView.HorizontalOffset, -ganttChartView.VerticalOffset);

                // Within the first 1% of the viewport width it scrolls left by 1%, and at or past
                // 99% it scrolls right by 1%; with a 1000 px viewport and X = 5, the offset drops
                // by 10 px.
                if (mousePosition.X < ganttChartView.ViewportWidth * 0.01)
                    ganttChartView.ScrollToHorizontalOffset(ganttChartView.HorizontalOffset -
                                                            ganttChartView.ViewportWidth * 0.01);
                else if (mousePosition.X >= ganttChartView.ViewportWidth * 0.99)
                    ganttChartView.ScrollToHorizontalOffset(ganttChartView.HorizontalOffset +
                                                            ganttChartView.ViewportWidth * 0.01);
            }
        }

        public override void OnApplyTemplate()
        {
            DragStarted -= PFDragTumb_DragStarted;
            DragDelta -= PFDragTumb_DragDelta;
            DragCompleted -= PFDragTumb_DragCompleted;
            base.OnApplyTemplate();
            DragDelta += PFDragTumb_DragDelta;
            DragStarted += PFDragTumb_DragStarted;
            DragCompleted += PFDragTumb_DragCompleted;
        }

        private string GetResourceCode(Resource resource)
        {
            // A null resource yields an empty code, which DragDelta treats as having no valid
            // target.
            if (resource == null) return string.Empty;
            return (resource.Item as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource).ResourceCode;
        }

        private void PFDragTumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                // Dragging is cleared first so it is reset even if a later step throws.
                Dragging = false;
                var r = (ExtendedResource)this.FindObject(typeof(ExtendedResource));
                r.ComputedTemporaryRectangle = default(Rect);

                var model = r.DataContext as GantModel;

                var position = new Point();
                // The row under the mouse at release decides the target; the allocation changes
                // only when that row's code matches one of the model's alternative resources.
                var resource = GetCurrentResourceAtPosition(out position);
                r.ComputedIsTemporaryRectangleVisible = false;
                r.ComputedIsTemporaryRectangleEnabled = false;
                if (resource != null && model.AlternativeResources != null &&
                    model.AlternativeResources.Any(p => p.ResourceCode == GetResourceCode(resource)))
                {
                    SetNewAllocation(resource,
                        model.AlternativeResources.FirstOrDefault(
                            p => p.ResourceCode == GetResourceCode(resource)), model);
                }

                // The alternatives, add mode and last target are cleared so the next drag starts
                // from fresh state.
                model.AlternativeResources = null;
                r.ComputedIsTemporaryAddMode = false;
                LastFoundResource = string.Empty;
                r.RefreshExternalBrush();

                // The resource chart is recomputed only when it is shown.
                if (model.ShowResourceChart) model.ResourceChart.CalculateData();
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("DragCompleated ", ex);
            }
        }

        /// <summary>
        /// Records every hit and continues, so rows beneath overlaying visuals are still found.
        /// </summary>
        private HitTestResultBehavior HitTestResultProvider(HitTestResult result)
        {
            hitTestResult.Add(result);
            return HitTestResultBehavior.Continue;
        }

        #region Properties
        public string OverResource
        {
            set => SetValue(overResourceProperty, value); 
            get => (string)GetValue(overResourceProperty);
        }

        public static readonly DependencyProperty DraggingProperty
            = DependencyProperty.Register("Dragging", typeof(bool), typeof(PFDragTumb),
                new PropertyMetadata(false));

        public bool Dragging
        {
            get { return (bool)GetValue(DraggingProperty); }
            set { SetValue(DraggingProperty, value); }
        }

        #endregion

        #region Variables

        /// <summary>
        /// Replaced on each hit test by GetCurrentResourceAtPosition.
        /// </summary>
        private List<HitTestResult> hitTestResult;
        /// <summary>
        /// Resource the assignment belonged to at drag start; it is passed to the command as the
        /// previous resource.
        /// </summary>
        private Resource ResourceFrom;
        private ItemsControl itemsControlHost;
        private ScheduleChartView ganttChartViewBase;
        /// <summary>
        /// Thumb size at drag start; used as the rectangle's size when there is no valid target,
        /// and as the height of computed rectangles.
        /// </summary>
        private Size CalculatedSize = Size.Empty;
        /// <summary>
        /// Code of the last row accepted as a target; while the cursor stays on it, DragDelta only
        /// moves the rectangle.
        /// </summary>
        private string LastFoundResource = string.Empty;
        /// <summary>
        /// The thumb's origin in itemsControlHost at drag start; its X keeps the preview at the
        /// task's horizontal position.
        /// </summary>
        private Point xCoordinate;
        List<Entity> ent = new List<Entity>();
        #endregion

        private Resource GetCurrentResourceAtPosition(out Point position)
        {
            position = Mouse.GetPosition(itemsControlHost);
            hitTestResult = new List<HitTestResult>();
            VisualTreeHelper.HitTest(itemsControlHost, null, HitTestResultProvider,
                new PointHitTestParameters(position));
            return getVisibleResource();
        }

        private Resource getVisibleResource()
        {
            // Returns the DataContext of the first hit element whose DataContext is a visible
            // Resource, or null if there is none.
            return hitTestResult.Where(p => p.VisualHit is FrameworkElement && (p.VisualHit as FrameworkElement).DataContext is Resource && ((p.VisualHit as FrameworkElement).DataContext as Resource).IsVisible).Select(u => (u.VisualHit as FrameworkElement).DataContext as Resource).ToArray().FirstOrDefault();
        }

        private void PFDragTumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                var verticalChange = e.VerticalChange;

                var r = (ExtendedResource)this.FindObject(typeof(ExtendedResource));

                EnsureAutoScroll(this.ganttChartViewBase);

                var model = r.DataContext as GantModel;
                var position = new Point();
                var conatinerResource = GetCurrentResourceAtPosition(out position);
                // X is fixed from drag start and Y follows the mouse, so the preview moves only
                // between rows.
                position = new Point(xCoordinate.X, position.Y);

                var resource = GetResourceCode(conatinerResource);
                OverResource = resource;
                // Same accepted row as the previous delta: the rectangle keeps its size and only
                // moves, skipping the allocation check.
                if (resource == LastFoundResource && !string.IsNullOrEmpty(LastFoundResource))
                {
                    r.ComputedTemporaryRectangle = new Rect(position, r.ComputedTemporaryRectangle.Size);
                    return;
                }

                // A row counts as a candidate only if its code is among the ExtendedResource's
                // alternative resources and the row's resource is visible.
                if (r.AlternativeResources != null &&
                    r.AlternativeResources.Any(p => p.ResourceCode == resource) && conatinerResource.IsVisible)
                {
                    TaskItem pfTask = ((DlhSoft.Windows.Data.Assignment)DataContext).ParentTask.Item as TaskItem;

                    // A second hit test at the current mouse position supplies the resource passed
                    // to the allocation check.
                    var resourceTo = GetCurrentResourceAtPosition(out var xx);

                    // When the task cannot change to this resource, LastFoundResource is cleared
                    // so the next delta re-checks it, and the rectangle is disabled at the thumb's
                    // size.
                    if (!pfTask.CanChangeAllocation(resourceTo,
                        model.AlternativeResources.FirstOrDefault(p => p.ResourceCode == GetResourceCode(resourceTo))))
                    {
                        LastFoundResource = string.Empty;
                        r.ComputedIsTemporaryRectangleEnabled = false;
                        r.ComputedTemporaryRectangle = new Rect(position, CalculatedSize);
                        return;
                    }
                    else
                    {
                        var manufacturingOrderResources = r.AlternativeResources.FirstOrDefault(p => p.ResourceCode == resource);
                        LastFoundResource = resource;
                        var size = CalucalateSize(manufacturingOrderResources, conatinerResource);
                        r.ComputedTemporaryRectangle = new Rect(position, size);


                        r.ComputedIsTemporaryRectangleEnabled = true;
                    }
                }
                else
                {
                    LastFoundResource = string.Empty;
                    r.ComputedIsTemporaryRectangleEnabled = false;
                    r.ComputedTemporaryRectangle = new Rect(position, CalculatedSize);
                }
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("DragDelta ", ex);
            }
        }

        /// <summary>
        /// Width is the chart position of the computed finish minus that of the task's start, and
        /// height is the thumb's height. The finish comes from the target row's schedule, using the
        /// task start plus setup and run time. With the start at 200 px and the finish at 350 px,
        /// the width is 150.
        /// </summary>
        private Size CalucalateSize(ManufacturingOrderResources resource, Resource res)
        {

            var task = ((this.DataContext as DlhSoft.Windows.Data.Assignment).ParentEntity as DlhSoft.Windows.Data.Task);

            TaskItem pfTask = (TaskItem)task.Item;

            var start = pfTask.Start;
            var setupTime = TaskItem.ComputeTimeSpan(resource.SetupRateType, resource.SetupValue);
            var quantity = pfTask.QuantityPerResource;
            var runtiem = TimeSpan.Zero;
            // For a tool-type resource, the run time is taken from the related tool whose code
            // equals the task's MachineCode instead of from the resource itself.
            if (resource.RscType != ResourceType.Tool)
                runtiem = TaskItem.ComputeRunTimeSpan(resource, quantity);
            else
                runtiem = TaskItem.ComputeRunTimeSpan(pfTask.RelatedTools.Where(p => p.ResourceCode == pfTask.MachineCode).FirstOrDefault().ExchangeData as ManufacturingOrderResources, quantity);

            var timeSpan = setupTime + runtiem;
            var computedFinish = res.Schedule.GetFinish(start, timeSpan);

            var finishPossition = ganttChartViewBase.GetPosition(computedFinish, true);

            var startPosiiton = ganttChartViewBase.GetPosition(start, false);


            return new Size(finishPossition - startPosiiton, CalculatedSize.Height);
        }

        /// <summary>
        /// Re-checks CanChangeAllocation and returns without change if it fails.
        /// </summary>
        private void SetNewAllocation(Resource res, ManufacturingOrderResources resinfo, GantModel model)
        {
            TaskItem pfTask = ((this.DataContext as DlhSoft.Windows.Data.Assignment).ParentTask).Item as TaskItem;

            if (!pfTask.CanChangeAllocation(res, resinfo)) return;
            // The current exchange data is captured before ChangeAllocation, so the command
            // receives both the old and the new resource info.
            var currentResource = pfTask.ExchangeData as ManufacturingOrderResources;
                
            pfTask.ChangeAllocation(res, resinfo);
            TaskAllocationCommand taccommand = new TaskAllocationCommand(model, pfTask, currentResource, resinfo, ResourceFrom, res, false);
            model.CommandManager.RegisterCmmand(taccommand);
            model.RefreshPresentation(pfTask);
            // Both the task and its parent are refreshed after the command is registered.
            model.RefreshPresentation((TaskItem)pfTask.Parent);
        }

        private void PFDragTumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            try
            {
                // These lookups set the fields that DragDelta and DragCompleted depend on.
                this.ganttChartViewBase = this.FindObject(typeof(ScheduleChartView)) as ScheduleChartView;

                itemsControlHost = ganttChartViewBase.FindVisualChildren<ItemsControl>()
                        .Where(p => p.Name == "PART_ItemsControlHost").FirstOrDefault();
                CalculatedSize = new Size(this.ActualWidth, this.ActualHeight);

                // The thumb's top-left corner, translated into the items control's coordinates.
                xCoordinate = TranslatePoint(new Point(0, 0), itemsControlHost);
                ResourceFrom = (this.DataContext as DlhSoft.Windows.Data.Assignment).Resource;
                if (this.DataContext is DlhSoft.Windows.Data.Assignment)
                {
                    var task = ((this.DataContext as DlhSoft.Windows.Data.Assignment).ParentEntity as DlhSoft.Windows.Data.Task);

                    TaskItem pfTask = (TaskItem)task.Item;

                    // If the task cannot move, the method returns early: no alternatives are
                    // loaded, the rectangle stays hidden, and Dragging stays false.
                    if (!pfTask.CanMove(ProcessForceDragRole.UpdateStart)) return;

                    var r = (ExtendedResource)this.FindObject(typeof(ExtendedResource));

                    var model = r.DataContext as GantModel;
                    // Cleared before the background load so values from an earlier drag are not
                    // used.
                    model.AlternativeResources = null;
                    // SetAlternativeResources runs on a thread-pool task started here and is not
                    // awaited.
                    var task2 = new System.Threading.Tasks.Task(() =>
                    {
                        model.SetAlternativeResources(pfTask, false);
                        return;
                    });
                    task2.Start();
                    r.ComputedIsTemporaryRectangleVisible = true;
                }

                OverResource = string.Empty;
                Dragging = true;
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("DragStartes", ex);
            }
        }
    }
}
