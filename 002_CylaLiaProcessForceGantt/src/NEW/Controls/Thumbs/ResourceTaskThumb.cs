/*
 * Lets the user drag a planned task bar in the resource planner, either to reorder it within the
 * shown resource's task list or, when the pointer leaves that list sideways and rests over an
 * alternative resource, to move it onto that resource. DragStarted must run first: it finds the
 * planner, its list named "ResourcesItemsControl" and the ResourcePlanningModel, selects the item,
 * and records the original resource, index, left offset and a copy of the task order. On each
 * move, DragDelta hit-tests under the mouse and either swaps task positions or switches the shown
 * resource. DragCompleted then restores the recorded state or commits the new order and
 * allocation, optionally rescheduling. The delta and completion handlers do nothing unless
 * Dragging is true, and each handler logs exceptions and shows a message box.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.NEW.Service;
using CylaLia.ProcessForce.Gantt.NEW.View;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using DlhSoft.Windows.Data;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    [Obsolete]
    public class ResourceTaskThumb : Thumb
    {
        /// <summary>
        /// Gates DragDelta and DragCompleted; it defaults to false and is reset to false in
        /// DragCompleted's finally block.
        /// </summary>
        public static readonly DependencyProperty DraggingProperty
                = DependencyProperty.Register("Dragging", typeof(bool), typeof(ResourceTaskThumb),
                new PropertyMetadata(false));
        public bool Dragging
        {
            get { return (bool)GetValue(DraggingProperty); }
            set { SetValue(DraggingProperty, value); }
        }
        /// <summary>
        /// Set true by any move inside the list and cleared when the view switches to an
        /// alternative resource; when a single item is outside the list, off its original resource
        /// and over no alternative, a true value sends the view back to the original resource.
        /// </summary>
        bool BackToList = false;
        /// <summary>
        /// Copy of the original resource's task order taken at drag start; on a cross-resource
        /// commit the dragged item is removed and the rest becomes that resource's order.
        /// </summary>
        ObservableCollection<PlannedItem> OriginalResourcePlannedItem;
        private double StartPoint = double.NaN;
        /// <summary>
        /// Horizontal offset of the dragged item at drag start; selected items snap back to it
        /// while outside the list and when the drag ends.
        /// </summary>
        private double originalLeft = double.NaN;
        Resource OriginalResource;
        private PlannedItem Item { get; set; }
        ResourcePlanner maincontrol;
        /// <summary>
        /// Tasks found under the pointer that are direct predecessors of a selected item; later
        /// reorder steps move them together with the selection.
        /// </summary>
        List<PlannedItem> StickedItems = new List<PlannedItem>();
        int cnt = 0;
        /// <summary>
        /// Rebuilt before each hit test and filled by HitTestResultProvider with every visual hit
        /// at that point.
        /// </summary>
        List<HitTestResult> hitTestResult;

        /// <summary>
        /// Index of Item in Tasks at drag start, used to detect a reorder and to restore on cancel.
        /// </summary>
        private int OriginalPosition { get; set; }
        private int PreviousePosition { get; set; }
        private ResourcePlanningModel PlanningModel { get; set; }
        ItemsControl itemsControl;
        /// <summary>
        /// Handlers are removed before being added so that reapplying the template does not
        /// subscribe them twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            DragDelta -= ResourceTaskThumb_DragDelta;
            DragStarted -= ResourceTaskThumb_DragStarted;

            DragCompleted -= ResourceTaskThumb_DragCompleted;

            base.OnApplyTemplate();
            DragDelta += new DragDeltaEventHandler(ResourceTaskThumb_DragDelta);
            DragStarted += new DragStartedEventHandler(ResourceTaskThumb_DragStarted);
            DragCompleted += new DragCompletedEventHandler(ResourceTaskThumb_DragCompleted);
        }
        /// <summary>
        /// Compares references to the resource shown now and the one shown at drag start.
        /// </summary>
        bool IsOnOriginalResource()
        {
            return PlanningModel.PFResource == OriginalResource;
        }
        private void ResourceTaskThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {

            try
            {
                // Ignores thumb movement unless a drag has been flagged.
                if (!Dragging)
                    return;
                PlanningModel.Mode = ResourcePlanningModel.Behaviour.Drag;
                if (!OutsideControl(itemsControl))
                {
                    Point position;
                    PlannedItem anoutherItem = GetCurrentResourceAtPosition(out position);
                    // Acts only on another task that is neither selected nor already stuck to the
                    // selection; otherwise the selection just follows the mouse horizontally.
                    if (anoutherItem != null && !PlanningModel.SelectedItems.Contains(anoutherItem) && !StickedItems.Contains(anoutherItem))
                    {
                        lock (PlanningModel)
                        {
                            int offset = 0;
                            int originalPosition = PlanningModel.Tasks.IndexOf(anoutherItem);
                            // A direct predecessor of the selection is stuck to it instead of
                            // being swapped with it, so it will travel with the group on later
                            // steps.
                            if (PlanningModel.SelectedItems.Any(p => p.IsDirectPredacessor(anoutherItem)))
                            {
                                StickedItems.Add(anoutherItem);
                            }
                            else
                            {
                                // Stuck and selected items are placed one after another starting
                                // at the target's index; for example, with the target at index 5,
                                // two moved items land at 5 and 6.
                                foreach (PlannedItem item in StickedItems.Union(PlanningModel.SelectedItems))
                                {
                                    item.Left += e.HorizontalChange;
                                    var currentIndex = PlanningModel.Tasks.IndexOf(item);
                                    // Clamps to the last index: with 7 tasks, target 6 and offset
                                    // 1, 7 >= 7 gives index 6.
                                    var newIndex = originalPosition + offset >= PlanningModel.Tasks.Count ? PlanningModel.Tasks.Count - 1 : originalPosition + offset;
                                    PlanningModel.Tasks.Move(currentIndex, newIndex);
                                    offset++;
                                }
                                PlanningModel.RecalculatePositions();
                            }
                        }
                    }
                    else
                        foreach (PlannedItem item in PlanningModel.SelectedItems)
                            item.Left += e.HorizontalChange;
                    BackToList = true;
                }
                else
                {
                    // Outside the list the bar snaps back, and the whole planner is hit-tested to
                    // see which resource row is under the pointer.
                    Item.Left = originalLeft;
                    if (maincontrol == null)
                        maincontrol = (ResourcePlanner)UIHelpers.FindObject(this, typeof(ResourcePlanner));
                    Point mouseposition = Mouse.GetPosition(maincontrol);
                    hitTestResult = new List<HitTestResult>();
                    VisualTreeHelper.HitTest(maincontrol, null, HitTestResultProvider, new PointHitTestParameters(mouseposition));


                    ManufacturingOrderResources AltRes = GetAlternativeResources();
                    if (AltRes != null && AltRes.IsLoaded)
                    {
                        Item.Left = originalLeft;
                        // Switches only when the hovered resource differs from the shown one, so
                        // resting over the current resource does nothing more.
                        if (PlanningModel.PFResource.ResourceCode != AltRes.ResourceCode)
                        {
                            PlanningModel.Mode = ResourcePlanningModel.Behaviour.Drag;
                            // First throws if no resource in AllResources has that code; the catch
                            // below logs it.
                            PlanningModel.SetResourceForDrag(PlanningModel.AllResources.First(p => p.ResourceCode == AltRes.ResourceCode));
                            // Moves the task at index 0 to the last index and records that index
                            // as the previous position.
                            PlanningModel.Tasks.Move(0, PlanningModel.Tasks.Count() - 1);
                            PreviousePosition = PlanningModel.Tasks.Count() - 1;
                            PlanningModel.RecalculatePositions();
                            BackToList = false;
                        }
                    }
                    else
                    if (PlanningModel.SelectedItems.Count > 1 || IsOnOriginalResource())
                    {
                        foreach (PlannedItem item in PlanningModel.SelectedItems)
                        {
                            int index = PlanningModel.Tasks.IndexOf(item);
                            PlanningModel.Tasks.Move(index, item.Position);
                            item.Left = originalLeft;
                        }
                        PlanningModel.RecalculatePositions();
                    }
                    else
                        if (BackToList)
                    {
                        PlanningModel.SetResourceForDrag(OriginalResource);
                        PreviousePosition = OriginalPosition;
                        PlanningModel.RecalculatePositions();
                    }
                    // Cross marks the pointer outside the list; Hand, set below, marks it inside.
                    Mouse.SetCursor(Cursors.Cross);
                    return;
                }
                Mouse.SetCursor(Cursors.Hand);
            }
            catch (Exception exception)
            {
                ExceptionHanlder.AddErrorToEventLog("ResourceTaskThumb_DragDelta ", exception);
                System.Windows.Forms.MessageBox.Show("Resources Task Move Error");
            }

        }

        /// <summary>
        /// Returns the first hit whose DataContext is a ManufacturingOrderResources, or null; WPF
        /// reports hits topmost first.
        /// </summary>
        private ManufacturingOrderResources GetAlternativeResources()
        {
            return hitTestResult.Where(p => p.VisualHit is FrameworkElement && (p.VisualHit as FrameworkElement).DataContext is ManufacturingOrderResources).ToArray().Select(p => (p.VisualHit as FrameworkElement).DataContext as ManufacturingOrderResources).FirstOrDefault();
        }

        /// <summary>
        /// Either cancels (released outside the list) or commits the drag, and then resets drag
        /// state in all cases.
        /// </summary>
        private void ResourceTaskThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {

            try
            {
                if (!Dragging)
                    return;

                // Cancel: restore the original resource, return the selected items to their
                // Position indices and Item to its recorded index.
                if (OutsideControl(itemsControl))
                {
                    if (PlanningModel.PFResource != OriginalResource)
                        PlanningModel.SetResourceForDrag(OriginalResource);
                    foreach (PlannedItem item in PlanningModel.SelectedItems)
                        PlanningModel.Tasks.Move(PlanningModel.Tasks.IndexOf(item), item.Position);
                    PlanningModel.Tasks.Move(PlanningModel.Tasks.IndexOf(Item), OriginalPosition);
                    PlanningModel.RecalculatePositions();
                    OriginalResourcePlannedItem = null;
                    return;
                }

                // Commits only when the resource or Item's index changed.
                if (PlanningModel.PFResource != OriginalResource || OriginalPosition != PlanningModel.Tasks.IndexOf(Item))
                {
                    #region Reset Dragging  
                    PlanningModel.Mode = ResourcePlanningModel.Behaviour.Normal;
                    #endregion
                    if (PlanningModel.PFResource != OriginalResource)
                    {
                        // The alternative resource is looked up by the shown resource's code;
                        // FirstOrDefault passes null if none matches.
                        Item.Item.ChangeAllocation(PlanningModel.DlhResource, PlanningModel.AlternativeResources.FirstOrDefault(p => p.ResourceCode == PlanningModel.PFResource.ResourceCode));
                        // The snapshot taken at drag start still holds the old resource's order.
                        OriginalResourcePlannedItem.Remove(Item);
                        OriginalResource.SetPlanningItemsOrder(OriginalResourcePlannedItem);
                    }
                    // Saves the current list order as the shown resource's planning order.
                    PlanningModel.PFResource.SetPlanningItemsOrder(PlanningModel.Tasks);
                    OriginalResourcePlannedItem = null;
                    if (PlanningModel.AutoReschedule)
                    {
                        #region OrderTask
                        // Only Task-type items are rescheduled, in their new list order, from
                        // PlannerDate; the selected-resource refresh then redraws.
                        List<DlhSoft.Windows.Data.Task> tasks = PlanningModel.Tasks.Where(p => p.ItemType == PlannedItemType.Task).Select(p => p.Task).ToList();
                        PlanningModel.Model.OrderTask(tasks, PlanningModel.DlhResource, PlanningModel.PlannerDate, PlanningModel.Model.TaskManager);
                        PlanningModel.Mode = ResourcePlanningModel.Behaviour.Normal;
                        PlanningModel.OnSelectedResourceChanged();

                        #endregion
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHanlder.AddErrorToEventLog("ResourceTaskThumb_DragDelta ", exception);
                System.Windows.Forms.MessageBox.Show("Resources Task Move Error");
            }
            finally
            {
                // Cleanup exceptions are swallowed so they cannot escape the event handler.
                try
                {
                    PlanningModel.Mode = ResourcePlanningModel.Behaviour.Normal;
                    Item.IsDragging = false;
                    IsDragging = false;
                    foreach (PlannedItem item in PlanningModel.SelectedItems)
                        item.Left = originalLeft;
                    Mouse.SetCursor(Cursors.Arrow);
                    Dragging = false;
                }
                catch { }
            }

        }
        /// <summary>
        /// Auto-scrolls first, then hit-tests the list at the mouse position and returns the
        /// topmost task under it other than Item, or null.
        /// </summary>
        PlannedItem GetCurrentResourceAtPosition(out Point position)
        {
            position = Mouse.GetPosition(itemsControl);
            if (maincontrol == null)
                maincontrol = (ResourcePlanner)UIHelpers.FindObject(this, typeof(ResourcePlanner));
            EnsureAutoScroll(maincontrol);
            hitTestResult = new List<HitTestResult>();
            VisualTreeHelper.HitTest(itemsControl, null, HitTestResultProvider, new PointHitTestParameters(position));
            return getPLannedItem();
        }
        /// <summary>
        /// Only X is checked, so leaving above or below never counts as outside; with width 400, X
        /// of -1 or 401 is outside, 0 to 400 inside.
        /// </summary>
        bool OutsideControl(System.Windows.Controls.Control control)
        {
            Point currentPosition = Mouse.GetPosition(control);
            if (currentPosition.X < 0 || currentPosition.X > control.ActualWidth)
                return true;
            return false;
        }
        /// <summary>
        /// Continue keeps collecting hits beneath the topmost one.
        /// </summary>
        private HitTestResultBehavior HitTestResultProvider(HitTestResult result)
        {
            hitTestResult.Add(result);
            return HitTestResultBehavior.Continue;
        }
        private PlannedItem getPLannedItem()
        {
            cnt++;
            if (cnt > 10)
                cnt = 0;
            // Keeps only hits bound to a Task-type PlannedItem other than the dragged one.
            return hitTestResult.Where(p => p.VisualHit is FrameworkElement && (p.VisualHit as FrameworkElement).DataContext is PlannedItem && (p.VisualHit as FrameworkElement).DataContext as PlannedItem != Item && ((p.VisualHit as FrameworkElement).DataContext as PlannedItem).ItemType == PlannedItemType.Task).ToArray().Select(u => (u.VisualHit as FrameworkElement).DataContext as PlannedItem).FirstOrDefault();
        }

        /// <summary>
        /// Left Shift adds Item to the selection if it is not selected yet and can move;
        /// SelectedTask stays set only for a single selection.
        /// </summary>
        private void SelectItem()
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                if (PlanningModel.SelectedItems.Contains(Item))
                    return;
                if (!Item.Item.CanMove(ProcessForceDragRole.UpdateStart))
                    return;
                if (PlanningModel.SelectedItems.Count == 0)
                    PlanningModel.SelectedTask = Item;
                else
                    PlanningModel.SelectedTask = null;
                Item.IsSelected = true;
                PlanningModel.SelectedItems.Add(Item);
            }
            else
            {
                // A plain press clears the selection and every task's selected flag before
                // selecting Item alone.
                PlanningModel.SelectedItems.Clear();
                PlanningModel.SelectedTask = Item;
                foreach (PlannedItem item in PlanningModel.Tasks.Where(p => p.ItemType == PlannedItemType.Task))
                    item.IsSelected = false;
                Item.IsSelected = true;
                PlanningModel.SelectedItems.Add(Item);
            }
            // Keeps SelectedItems sorted by Position so group moves keep their order.
            PlanningModel.SelectedItems = PlanningModel.SelectedItems.OrderBy(p => p.Position).ToList();
        }

        void ResourceTaskThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            try
            {

                bool shift = Keyboard.IsKeyDown(Key.LeftShift);
                // This local shadows the itemsControl field; the field is set to the resources list below.
                ResourcePlanner itemsControl = (ResourcePlanner)UIHelpers.FindObject(this, typeof(ResourcePlanner));
                // The field now points at the resources list inside the planner, which is what
                // later position and hit tests use.
                this.itemsControl = UIHelpers.FindVisualChildren<ItemsControl>(itemsControl).FirstOrDefault(p => p.Name == "ResourcesItemsControl");
                PlanningModel = itemsControl.DataContext as ResourcePlanningModel;
                Item = (PlannedItem)DataContext;
                SelectItem();
                OriginalResource = PlanningModel.PFResource;
                OriginalPosition = PlanningModel.Tasks.IndexOf(Item);
                PreviousePosition = OriginalPosition;
                originalLeft = Item.Left;
                // Copies the items, so later moves in Tasks do not change this snapshot.
                OriginalResourcePlannedItem = new ObservableCollection<PlannedItem>(PlanningModel.Tasks);
            }
            catch (Exception exception)
            {
                ExceptionHanlder.AddErrorToEventLog("ResourceTaskThumb_DragDelta ", exception);
                System.Windows.Forms.MessageBox.Show("Resources Task Move Error");
            }
        }

        /// <summary>
        /// Scrolls the planner when the pointer nears the viewport's vertical edges during a drag.
        /// </summary>
        private static void EnsureAutoScroll(ResourcePlanner ganttChartViewBase)
        {
            ScrollViewer scrollViewer = UIHelpers.FindVisualChildren<ScrollViewer>(ganttChartViewBase).FirstOrDefault();
            if (scrollViewer == null) return;
            var itemsControl = UIHelpers.FindVisualChildren<ItemsControl>(ganttChartViewBase).FirstOrDefault(p => p.Name == "ResourcesItemsControl");
            if (itemsControl == null) return;
            if (itemsControl != null)
            {
                Point position = Mouse.GetPosition(itemsControl);
                position.Offset(-scrollViewer.HorizontalOffset, -scrollViewer.VerticalOffset);
                // With a viewport height of 500, Y below 5 scrolls up by 5, and Y at 450 or more
                // scrolls down by 50.
                if (position.Y < (scrollViewer.ViewportHeight * 0.01))
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (scrollViewer.ViewportHeight * 0.01));
                }
                else if (position.Y >= (scrollViewer.ViewportHeight * 0.90))
                {
                    scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (scrollViewer.ViewportHeight * 0.1));
                }
            }



        }
    }
}
