/*
 * Lets a planned item's bar be dragged in a resource planning view, either to reorder it among the
 * shown resource's tasks or to carry it onto another resource. DragStarted finds the planner, its
 * panel and the ResourcePlanningModel, updates the selection and takes a copy of the task list.
 * Unless the item is frozen or its whole order is locked, it also records the original resource,
 * offset and index and sets Dragging. DragDelta hit-tests under the pointer: within the panel's
 * width it slides the selected bars and moves them in CTasks, and beyond that width it shows a
 * hovered alternative resource or brings the original back. DragCompleted rolls everything back on
 * a release outside the panel, or commits the new order, reallocating the task when the resource
 * changed and optionally rescheduling.
 */
using CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using DlhSoft.Windows.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    public class VResourceTaskThumb : Thumb
    {
        #region Private Properties

        private double StartPoint = double.NaN;
        private double originalLeft = double.NaN;

        private Point LastPoint;
        /// <summary>
        /// Set true while the pointer is within the panel's width and false after switching to an
        /// alternative resource; when the pointer is outside and over no alternative, true makes
        /// DragDelta restore the original resource and scroll offsets.
        /// </summary>
        private bool BackToList;

        /// <summary>
        /// Copy of CTasks taken at drag start, before any reordering; on a drop onto another
        /// resource the dragged item is removed from it and the rest become the original resource's
        /// order. Set to null after each drop.
        /// </summary>
        private ObservableCollection<IVirtualChild> OriginalResourcePlannedItem;
        /// <summary>
        /// Reset to empty at each drag start; DragDelta unions it with the selected items so both
        /// move together, and Union drops duplicates.
        /// </summary>
        private List<PlannedItem> StickedItems = new List<PlannedItem>();
        private Data.Gantt.Resources.Resource OriginalResource;
        /// <summary>
        /// Scroll offsets of the panel, saved when first leaving the original resource and restored
        /// when going back or when the drag is cancelled outside.
        /// </summary>
        private double OriginalVerticalOfset;
        private double OriginalHorizontalOfset;
        /// <summary>
        /// Replaced with a fresh list before each hit test, filled by HitTestResultProvider and
        /// then read by getPLannedItem or GetAlternativeResources.
        /// </summary>
        private List<HitTestResult> hitTestResult;
        private VirtualizingBasePanel ListView;
        #endregion Private Properties

        #region Public Properties

        private PlannedItem Item { get; set; }

        /// <summary>
        /// Index of Item in CTasks at drag start; the rollback target for an outside release, and
        /// updated to the committed index after a successful drop.
        /// </summary>
        private int OriginalPosition { get; set; }

        private int PreviousePosition { get; set; }
        /// <summary>
        /// Defaults to false and is set true only when DragStarted accepts the item; DragDelta
        /// returns at once while it is false.
        /// </summary>
        public static readonly DependencyProperty DraggingProperty = DependencyProperty.Register("Dragging", typeof(bool), typeof(VResourceTaskThumb), new PropertyMetadata(false));
        public bool Dragging
        {
            get
            {
                return (bool)GetValue(DraggingProperty);
            }
            set
            {
                SetValue(DraggingProperty, value);
            }
        }

        private ResourcePlanningModel PlanningModel { get; set; }

        #endregion Public Properties

        #region GanttGUI

        // Hook to events.

        public override void OnApplyTemplate()
        {
            // Handlers are detached before being attached again, so a template applied more than
            // once does not register each handler twice.
            this.DragStarted -= VResourceTaskThumb_DragStarted;
            this.DragDelta -= VResourceTaskThumb_DragDelta;
            this.DragCompleted -= VResourceTaskThumb_DragCompleted;

            base.OnApplyTemplate();

            this.DragDelta += VResourceTaskThumb_DragDelta;
            this.DragStarted += VResourceTaskThumb_DragStarted;
            this.DragCompleted += VResourceTaskThumb_DragCompleted;
        }

        /// <summary>
        /// Looked up lazily on the first delta that needs it and then reused.
        /// </summary>
        private ResourcePlanner maincontrol = null;

        private void VResourceTaskThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (!Dragging)
                    return;
                PlanningModel.Mode = ResourcePlanningModel.Behaviour.Drag;
                // Only horizontal bounds are checked, so moving above or below the panel still
                // counts as inside.
                if (!OutsideControl(this.itemsControl))
                {
                    Point position;
                    var anoutherItem = GetCurrentResourceAtPosition(out position);
                    // Reordering happens only over a different task that is not already selected;
                    // over a selected item or empty space the bars just slide horizontally.
                    if (anoutherItem != null && !PlanningModel.SelectedItems.Contains(anoutherItem))
                    {
                        lock (PlanningModel)
                        {
                            var cnt = 0;
                            var anotherItemIndex = GetIndexOf(PlanningModel.CTasks, anoutherItem);
                            var hasPred = PlanningModel.SelectedItems.Any(p => p.IsDirectPredacessor(anoutherItem));

                            var allitems = StickedItems.Union(PlanningModel.SelectedItems);
                            foreach (var sItem in allitems)
                            {
                                sItem.Left = (sItem.Left) + e.HorizontalChange;
                                var saveIndex = GetIndexOf(PlanningModel.CTasks, sItem);

                                // Items go to consecutive slots starting at the hovered item's
                                // index, clamped to the last slot. Example: with 6 tasks and the
                                // hovered item at index 5, the first item targets 5 and the
                                // second, target 6, is clamped to 5 as well.
                                var newPosition = ((cnt + anotherItemIndex) >= PlanningModel.CTasks.Count ? PlanningModel.CTasks.Count - 1 : (cnt + anotherItemIndex));

                                PlanningModel.CTasksMove(saveIndex, newPosition);
                                cnt++;
                            }
                        }
                    }
                    else
                    {
                        foreach (var t in PlanningModel.SelectedItems)
                        {
                            t.Left = (t.Left) + e.HorizontalChange;
                        }
                    }
                    BackToList = true;
                }
                else
                {
                    // Outside the panel the bar snaps back to its starting offset while the
                    // pointer looks for a target resource.
                    Item.Left = originalLeft;

                    if (maincontrol == null)
                        maincontrol = UIHelpers.FindObject(this, typeof(ResourcePlanner)) as ResourcePlanner;
                    
                    var clx = Mouse.GetPosition(maincontrol);
                    hitTestResult = new List<HitTestResult>();
                    // The hit test covers the whole planner rather than the task panel, so
                    // elements bound to alternative resources outside the list can be found.
                    VisualTreeHelper.HitTest(maincontrol, null, HitTestResultProvider, new PointHitTestParameters(clx));
                    var AltRes = GetAlternativeResources();
                    // A switch happens only for a loaded alternative whose code differs from the
                    // resource now shown, so hovering the same target again does not reload it.
                    if (AltRes != null && AltRes.IsLoaded)
                    {
                        Item.Left = originalLeft;
                        if (PlanningModel.PFResource.ResourceCode != AltRes.ResourceCode)
                        {
                            PlanningModel.Mode = ResourcePlanningModel.Behaviour.Drag;
                            // Offsets are saved only on the hop away from the original resource,
                            // so later hops between alternatives keep the original scroll position
                            // for the way back.
                            if (IsOnOriginalResource())
                            {
                                OriginalVerticalOfset = ListView.VerticalOffset;
                                OriginalHorizontalOfset = ListView.HorizontalOffset;
                            }
                            PlanningModel.CSetResourceForDrag(PlanningModel.AllResources.First(p => p.ResourceCode == AltRes.ResourceCode));
                            ListView.SetVerticalOffset(0);
                            ListView.SetHorizontalOffset(0);
                            // After the alternative's tasks are loaded, the entry at index 0 is
                            // moved to the last index and that index is kept as PreviousePosition.
                            PlanningModel.CTasks.Move(0, PlanningModel.CTasks.Count() - 1);
                            PreviousePosition = PlanningModel.CTasks.Count() - 1;
                            PlanningModel.RecalculatePositions();
                            BackToList = false;
                        }
                    }
                    else if (PlanningModel.SelectedItems.Count > 1 && IsOnOriginalResource())
                    {
                        foreach (var t in PlanningModel.SelectedItems)
                        {
                            var saveIndex = GetIndexOf(PlanningModel.CTasks, t);
                            if (PlanningModel.CTasks.Count <= t.Position)
                            {
                                PlanningModel.CTasks.Move(saveIndex, PlanningModel.CTasks.Count - 1);
                            }
                            else
                            {
                                PlanningModel.CTasks.Move(saveIndex, t.Position);
                            }
                            t.Left = originalLeft;
                        }
                        PlanningModel.RecalculatePositions();
                    }
                    else if (BackToList)
                    {
                        PlanningModel.CSetResourceForDrag(OriginalResource);
                        ListView.SetVerticalOffset(OriginalVerticalOfset);
                        ListView.SetHorizontalOffset(OriginalHorizontalOfset);
                        PreviousePosition = OriginalPosition;
                        PlanningModel.RecalculatePositions();
                    }
                    // Cross marks the outside-the-panel state; Hand below marks a drag inside it.
                    Mouse.SetCursor(Cursors.Cross);
                    return;
                }
                Mouse.SetCursor(Cursors.Hand);
            }
            catch (Exception ex)
            {
                // An exception during a delta is shown to the user and the drag carries on with
                // the next delta.
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Returns the first hit element whose DataContext is a ManufacturingOrderResources, or
        /// null; WPF reports hits from the topmost visual down, so the frontmost match wins.
        /// </summary>
        private ManufacturingOrderResources GetAlternativeResources()
        {
            return hitTestResult.Where(p => p.VisualHit is FrameworkElement && (p.VisualHit as FrameworkElement).DataContext is ManufacturingOrderResources)
                .ToArray().Select(p => (p.VisualHit as FrameworkElement).DataContext as ManufacturingOrderResources).FirstOrDefault();
        }

        private void VResourceTaskThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                if (!Dragging)
                    return;

                // A release outside the panel cancels: resource, scroll offsets and order are
                // restored from the saved values.
                if (OutsideControl(this.itemsControl))
                {
                    if (PlanningModel.PFResource != OriginalResource)
                    {
                        PlanningModel.CSetResourceForDrag(OriginalResource);
                        ListView.SetVerticalOffset(OriginalVerticalOfset);
                        ListView.SetHorizontalOffset(OriginalHorizontalOfset);

                    }

                    // Each selected item returns to its Position, then the dragged item to
                    // OriginalPosition; moves are skipped when the list has one entry.
                    foreach (var item in PlanningModel.SelectedItems)
                    {
                        if (PlanningModel.CTasks.Count > 1)
                        {
                            PlanningModel.CTasks.Move(GetIndexOf(PlanningModel.CTasks, item), item.Position);
                        }
                    }
                    if (PlanningModel.CTasks.Count > 1)
                    {
                        PlanningModel.CTasks.Move(GetIndexOf(PlanningModel.CTasks, Item), OriginalPosition);
                    }
                    PlanningModel.RecalculatePositions();
                    OriginalResourcePlannedItem = null;
                    return;
                }

                // Nothing is committed unless the resource or the item's index actually changed.
                if (PlanningModel.PFResource != OriginalResource || OriginalPosition != GetIndexOf(PlanningModel.CTasks, Item))
                {
                    PlanningModel.Mode = ResourcePlanningModel.Behaviour.Normal;
                    if (PlanningModel.PFResource != OriginalResource)
                    {
                        // Reallocates the underlying task from the model's DlhResource to the
                        // alternative whose code matches the resource now shown; FirstOrDefault
                        // gives null when none matches.
                        Item.Item.ChangeAllocation(PlanningModel.DlhResource, PlanningModel.AlternativeResources.FirstOrDefault(p => p.ResourceCode == PlanningModel.PFResource.ResourceCode));

                        // The item is dropped from the copy of the original list and the remaining
                        // items are saved as that resource's order.
                        var or = GetIndexOf(OriginalResourcePlannedItem, Item);
                        OriginalResourcePlannedItem.RemoveAt(or);
                        OriginalResource.SetPlanningItemsOrder(OriginalResourcePlannedItem.Select(p => p.Data as PlannedItem));
                    }
                    OriginalPosition = GetIndexOf(PlanningModel.CTasks, Item);
                    Item.Position = OriginalPosition;
                    // Saves the order of the shown list, non-task entries included, as the
                    // resource's planning order.
                    PlanningModel.PFResource.SetPlanningItemsOrder(PlanningModel.CTasks.Select(p => p.Data as PlannedItem));
                    OriginalResourcePlannedItem = null;
                    if (PlanningModel.AutoReschedule)
                    {
                        // Only task entries, in their new list order, are passed to OrderTask;
                        // OnSelectedResourceChanged is called afterwards.
                        List<DlhSoft.Windows.Data.Task> tasks = PlanningModel.CTasks.Where(p => (p.Data as PlannedItem).ItemType == PlannedItemType.Task).Select(p => (p.Data as PlannedItem).Task).ToList();

                        PlanningModel.Model.OrderTask(tasks, PlanningModel.DlhResource, PlanningModel.PlannerDate, PlanningModel.Model.TaskManager);

                        PlanningModel.Mode = ResourcePlanningModel.Behaviour.Normal;
                        PlanningModel.OnSelectedResourceChanged();
                    }
                }
            }
            finally
            {
                // This cleanup also runs after the outside-drop return and after an early return,
                // so the mode, drag flags and cursor are always reset; the bar offsets are reset
                // only when a drag was started.
                PlanningModel.Mode = ResourcePlanningModel.Behaviour.Normal;
                Item.IsDragging = false;
                // Thumb's own drag flag, separate from the Dragging property and from
                // Item.IsDragging.
                IsDragging = false;

                if (Dragging)
                {
                    foreach (var s in PlanningModel.SelectedItems)
                    {
                        s.Left = originalLeft;
                    }
                }
                Mouse.SetCursor(Cursors.Arrow);
                // Cleared last so the Dragging check above still sees the drag state.
                Dragging = false;
            }
        }

        /// <summary>
        /// Returns the task PlannedItem under the pointer in the panel, after letting the planner
        /// auto-scroll when the pointer is near its top or bottom.
        /// </summary>
        private PlannedItem GetCurrentResourceAtPosition(out Point position)
        {
            position = Mouse.GetPosition(itemsControl);
            if (maincontrol == null)
                maincontrol = UIHelpers.FindObject(this, typeof(ResourcePlanner)) as ResourcePlanner;
            EnsureAutoScroll(maincontrol);
            hitTestResult = new List<HitTestResult>();
            VisualTreeHelper.HitTest(itemsControl, null, HitTestResultProvider, new PointHitTestParameters(position));

            return getPLannedItem();
        }

        private bool OutsideControl(FrameworkElement control)
        {
            var position1 = Mouse.GetPosition(control);
            if (position1.X < 0 || position1.X > control.ActualWidth)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Records every hit and continues, so the whole stack of visuals under the point is
        /// available to the filters.
        /// </summary>
        private HitTestResultBehavior HitTestResultProvider(HitTestResult result)
        {
            hitTestResult.Add(result);
            return HitTestResultBehavior.Continue;
        }

        int cnt = 0;

        private PlannedItem getPLannedItem()
        {
            cnt++;
            if (cnt > 10)
            {
                cnt = 0;
            }

            // Takes the first hit whose DataContext is a task PlannedItem other than the dragged
            // Item, so a bar is never its own drop target; null when no other task lies under the
            // pointer.
            var h = hitTestResult.Where(p => p.VisualHit is FrameworkElement && (p.VisualHit as FrameworkElement).DataContext is PlannedItem && (p.VisualHit as FrameworkElement).DataContext as PlannedItem != Item && ((p.VisualHit as FrameworkElement).DataContext as PlannedItem).ItemType == PlannedItemType.Task)
                 .ToArray()
                 .Select(u => (u.VisualHit as FrameworkElement).DataContext as PlannedItem)
                 .FirstOrDefault();

            return h;
        }

        #endregion GanttGUI

        #region Source Event handlers

        /// <summary>
        /// With LeftShift held, a click toggles the item in a multi-selection: a selected item is
        /// removed and the method returns before re-sorting, and an unselected one is added only if
        /// its task can move. Without Shift, every task in CTasks is deselected and the item
        /// becomes the sole selection and SelectedTask.
        /// </summary>
        private void CSelectItem()
        {
            if (Keyboard.IsKeyDown(Key.LeftShift))
            {
                if (PlanningModel.SelectedItems.Contains(Item))
                {
                    PlanningModel.SelectedItems.Remove(Item);
                    Item.IsSelected = false;
                    return;
                }
                if (!Item.Item.CanMove(ProcessForceDragRole.UpdateStart))
                    return;
                // SelectedTask names the item only when it starts an empty selection; once more
                // items are selected it is null.
                if (PlanningModel.SelectedItems.Count() == 0)
                    PlanningModel.SelectedTask = Item;
                else
                    PlanningModel.SelectedTask = null;
                Item.IsSelected = true;
                PlanningModel.SelectedItems.Add(Item);
            }
            else
            {
                PlanningModel.SelectedItems.Clear();
                PlanningModel.SelectedTask = Item;
                foreach (var p in PlanningModel.CTasks.Where(p => (p.Data as PlannedItem).ItemType == PlannedItemType.Task))
                {
                    (p.Data as PlannedItem).IsSelected = false;
                }

                Item.IsSelected = true;
                PlanningModel.SelectedItems.Add(Item);
            }
            // The selection is replaced by a new list sorted by Position, which sets the order
            // DragDelta uses when placing items in consecutive slots.
            PlanningModel.SelectedItems = PlanningModel.SelectedItems.OrderBy(p => p.Position).ToList();
        }

        /// <summary>
        /// Linear scan comparing each child's Data with ==; gives the first match's index, or -1
        /// when absent.
        /// </summary>
        private int GetIndexOf(ObservableCollection<IVirtualChild> collection, object Data)
        {
            int cnt = 0;
            foreach (var d in collection)
            {
                if (d.Data == Data)
                {
                    return cnt;
                }
                cnt++;
            }
            return -1;
        }

        private VirtualizingBasePanel itemsControl;

        private void VResourceTaskThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            var alf = Keyboard.IsKeyDown(Key.LeftShift);
            var mc = UIHelpers.FindObject(this, typeof(ResourcePlanner)) as ResourcePlanner;
            // ListView is the nearest VirtualizingBasePanel ancestor, whose scroll offsets are
            // saved and restored; itemsControl, set below, is the first such panel under the
            // planner and serves for bounds and hit tests.
            ListView = UIHelpers.FindObject(this, typeof(VirtualizingBasePanel)) as VirtualizingBasePanel;

            PlanningModel = mc.DataContext as ResourcePlanningModel;
            Item = (PlannedItem)this.DataContext;

            CSelectItem();
            OriginalResourcePlannedItem = new ObservableCollection<IVirtualChild>();
            foreach (var p in PlanningModel.CTasks)
            {
                OriginalResourcePlannedItem.Add(p);
            }
            // Selection and the list copy happen before this check, so clicking a frozen or locked
            // item still selects it.
            if (Item.Item.Freeze || ((Item.Item as Data.Gantt.Tasks.TaskItem).LockWholeMO))
            {
                // Returning here leaves Dragging false, so later deltas are ignored.
                return;
            }

            StartPoint = e.HorizontalOffset;

            Dragging = true;
            OriginalResource = PlanningModel.PFResource;
            originalLeft = Item.Left;
            PreviousePosition = GetIndexOf(PlanningModel.CTasks, Item);
            OriginalPosition = PreviousePosition;
            itemsControl = UIHelpers.FindVisualChildren<VirtualizingBasePanel>(mc).FirstOrDefault();

            Item.IsDragging = true;
            Mouse.SetCursor(Cursors.Hand);
            LastPoint = Mouse.GetPosition(this.itemsControl);
            StickedItems = new List<PlannedItem>();
        }
        #endregion Source Event handlers


        private bool IsOnOriginalResource()
        {
            return PlanningModel.PFResource == OriginalResource;
        }

        #region Auto Scroll support

        /// <summary>
        /// Scrolls the planner's first ScrollViewer when the pointer nears the top or bottom of the
        /// viewport, measured against the ItemsControl named ResourcesItemsControl; does nothing if
        /// either is missing.
        /// </summary>
        private static void EnsureAutoScroll(ResourcePlanner ganttChartViewBase)
        {
            var source = ganttChartViewBase;
            var viewer = UIHelpers.FindVisualChildren<ScrollViewer>(source).FirstOrDefault();

            if (viewer == null)
                return;
            var p = UIHelpers.FindVisualChildren<ItemsControl>(source).Where(i => i.Name == "ResourcesItemsControl").FirstOrDefault();
            if (p == null)
                return;
            if (p != null)
            {
                Point mousePosition = Mouse.GetPosition(p);
                // The pointer position relative to the items control is shifted by the scroll
                // offsets to express it in viewport terms.
                mousePosition.Offset(-viewer.HorizontalOffset, -viewer.VerticalOffset);



                // The top zone is the first 1% of the viewport height and the bottom zone starts
                // at 90%, with downward steps ten times larger. Example: with a 500-pixel
                // viewport, Y below 5 scrolls up 5, and Y of 450 or more scrolls down 50.
                if (mousePosition.Y < viewer.ViewportHeight * 0.01)
                    viewer.ScrollToVerticalOffset(viewer.VerticalOffset - viewer.ViewportHeight * 0.01);
                else if (mousePosition.Y >= viewer.ViewportHeight * 0.9)
                    viewer.ScrollToVerticalOffset(viewer.VerticalOffset + viewer.ViewportHeight * 0.1);
                
            }
        }
        #endregion Auto Scroll support
    }
}
