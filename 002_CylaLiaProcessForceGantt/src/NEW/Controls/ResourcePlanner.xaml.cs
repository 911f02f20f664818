/*
 * Code-behind for a grid of planned items on one resource that lets the user drag the selected
 * task rows either to a new row on the same resource or onto an alternative resource entry, which
 * moves them to that resource. A left mouse press captures the dragged tasks, the starting row and
 * a snapshot of the current resource and its visual children, then starts a drag. While the drag
 * runs, the DragEnter handler switches the model's PFResource and DlhResource to the hovered
 * alternative and records its index. The Drop handler reads that shared state to append, insert or
 * reorder items in the model's parallel collections, save the planning order, optionally
 * reschedule and close duration gaps. The file also declares dependency properties for column
 * widths, which add up into a minimum tile width.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using CylaLia.ProcessForce.API.DLHPS;
using CylaLia.ProcessForce.API.Shortages;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Dialogs;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing;
using CylaLia.ProcessForce.Gantt.NEW.Data.Components;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.NEW.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using DlhSoft.Windows.Input;
using Expression = System.Linq.Expressions.Expression;
using ListBox = System.Windows.Controls.ListBox;
using GridLength = System.Windows.GridLength;
using DataGrid = System.Windows.Controls.DataGrid;
using RadioButton = System.Windows.Controls.RadioButton;
using DataGridTemplateColumn = System.Windows.Controls.DataGridTemplateColumn;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using TaskItem = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem;
using ProcessForceDragRole = CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs.ProcessForceDragRole;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls
{
    /// <summary>
    /// Interaction logic for ResourcePlanner.xaml
    /// </summary>
    public partial class ResourcePlanner
    {
        /// <summary>
        /// Has the same signature as GetPosition on both MouseButtonEventArgs and DragEventArgs, so
        /// GetCurrentRowIndex can hit-test rows for both mouse-down and drop.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);
        /// <summary>
        /// Alternative resource under the pointer, set in OnDragEnter and read on drop; the drop
        /// handler's finally block sets it back to null after every drop.
        /// </summary>
        ManufacturingOrderResources currentAlternativeResource;
        /// <summary>
        /// Resource shown when the drag began; it is captured before OnDragEnter can replace
        /// model.PFResource, so the drop can write the remaining items' order back to it.
        /// </summary>
        Resource OriginalResource;
        /// <summary>
        /// Row where the drag started, or -1; the drop returns early when it is negative and skips
        /// a drop onto this same row.
        /// </summary>
        private int rowIndex = -1;
        /// <summary>
        /// Index in model.AlternativeResources of the last alternative entered; it is reset to -1
        /// at each drag start, and a value above -1 at drop selects the move-to-another-resource
        /// branches.
        /// </summary>
        private int oldAlternativeIndex = -1;
        /// <summary>
        /// Task items being dragged, copied from model.SelectedItems at mouse-down after each one
        /// passes the move check.
        /// </summary>
        private List<PlannedItem> selectedItemsForAlternativeResource = new List<PlannedItem>();

        /// <summary>
        /// Copy of model.CTasks taken at drag start; the drop removes the moved items from it,
        /// saves the remainder as the source resource's order, then sets it to null.
        /// </summary>
        private ObservableCollection<IVirtualChild> OriginalResourcePlannedItem = new ObservableCollection<IVirtualChild>();

        /// <summary>
        /// Copy of model.AlternativeResources taken at drag start when the model has any.
        /// </summary>
        private List<ManufacturingOrderResources> alternativeResources = new List<ManufacturingOrderResources>();

        /// <summary>
        /// Mouse-down and Drop are hooked on the whole control so a drop onto the alternative list
        /// also reaches the drop handler; DragOver is hooked on the grid for auto-scroll, and
        /// selection changes keep model.SelectedItems in step.
        /// </summary>
        public ResourcePlanner()
        {
            InitializeComponent();
            PreviewMouseLeftButtonDown += ResourceTasksDataGrid_PreviewMouseLeftButtonDown;
            ResourceTasksDataGrid.DragOver += DragOverRscTaskDataGrid;
            Drop += ResourceTasksDataGrid_Drop;
            ResourceTasksDataGrid.SelectionChanged += SelectionRowChanged;
        }

        /// <summary>
        /// Auto-scrolls during a drag: if the pointer is within 20 units of the grid's top or
        /// bottom edge, each DragOver event moves the scroll offset by 1. Example: with a grid 300
        /// high and the pointer at y 290, 290 is above 280, so the grid scrolls down by one.
        /// </summary>
        private void DragOverRscTaskDataGrid(object sender, DragEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            // The first ScrollViewer found by a depth-first search of the grid's visual tree.
            var scrollView = FindVisualChild<ScrollViewer>(ResourceTasksDataGrid);
            if (dataGrid == null || scrollView == null)
            {
                return;
            }

            // Set your custom amount to be the margin when the mouse gets to a point where the user would want to scroll
            const double margin = 20;

            double mouseVerticalPosition = e.GetPosition(dataGrid).Y;

            // Change this value to your liking
            const double scrollAmount = 1;

            if (mouseVerticalPosition < margin)
            {
                // Scroll up
                scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset - scrollAmount);
            }
            else if (mouseVerticalPosition > dataGrid.ActualHeight - margin)
            {
                // Scroll down
                scrollView.ScrollToVerticalOffset(scrollView.VerticalOffset + scrollAmount);
            }
        }

        /// <summary>
        /// Rebuilds model.SelectedItems from the grid selection, keeping only PlannedItems of type
        /// Task. The existing list is cleared and reused when there is one.
        /// </summary>
        private void SelectionRowChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var model = DataContext as ResourcePlanningModel;
                if (model != null)
                {
                    if (model.SelectedItems == null)
                        model.SelectedItems = new List<PlannedItem>();
                    else
                        model.SelectedItems.Clear();

                    foreach (var item in ResourceTasksDataGrid.SelectedItems)
                    {
                        if (item is PlannedItem && (item as PlannedItem).ItemType == PlannedItemType.Task)
                        {
                            model.SelectedItems.Add(item as PlannedItem);
                        }
                    }

                    // When more than one task is selected, the model is asked to gather the
                    // alternatives for the multi-resource selection.
                    if (model.SelectedItems.Count > 1)
                        model.GetAlternativeForMultiResourcesTasks();
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and not rethrown, so a failure here leaves the selection
                // handler quiet.
                ExceptionHanlder.AddErrorToEventLog(exception.Message, exception);
            }
        }

        /// <summary>
        /// Starts a drag of the selected tasks. It returns at once while Ctrl is held, so the
        /// grid's Ctrl+click multi-selection works normally.
        /// </summary>
        void ResourceTasksDataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.RightCtrl))
                    return;

                var row = FindParent<DataGridRow>(e.OriginalSource as DependencyObject);
                var checkbox = FindParent<CheckBox>(e.OriginalSource as DependencyObject);
                var scheduleButton = FindParent<LinkedButton>(e.OriginalSource as DependencyObject);
                var Radio = FindParent<RadioButton>(e.OriginalSource as DependencyObject);
                var boxButton = FindParent<Button>(e.OriginalSource as DependencyObject);

                // Presses on a checkbox, LinkedButton, radio button or button inside a row are
                // left to those controls; only a press on a plain part of a row starts a drag.
                if (row != null && checkbox == null && scheduleButton == null && Radio == null && boxButton == null)
                {
                    selectedItemsForAlternativeResource = new List<PlannedItem>();
                    var pos1 = new GetPosition(e.GetPosition);
                    // Finds the row under the pointer by hit-testing each generated row container;
                    // -1 when no row matches.
                    rowIndex = GetCurrentRowIndex(pos1);

                    if (rowIndex < 0)
                        return;

                    var tView = ResourceTasksDataGrid.Items[rowIndex] as PlannedItem;

                    var model = DataContext as ResourcePlanningModel;
                    // Every selected item must be a Task, and a TaskItem must allow moving its
                    // start; the first item that fails aborts the whole drag before DoDragDrop.
                    // With no selection there is no drag either.
                    if (model != null && model.SelectedItems != null && model.SelectedItems.Count > 0)
                    {
                        foreach (var it in model.SelectedItems)
                        {
                            // && binds tighter than ||, so the CanMove test applies only when Item
                            // is a TaskItem.
                            if (it == null || it.ItemType != PlannedItemType.Task || (it.Item as TaskItem) != null && !(it.Item as TaskItem).CanMove(ProcessForceDragRole.UpdateStart))
                                return;

                            selectedItemsForAlternativeResource.Add(it);
                        }
                    }
                    else
                        return;

                    var taskData = tView.Item;
                    // Until OnDragEnter sees an alternative resource, the drop treats this drag as
                    // a reorder within the same resource.
                    oldAlternativeIndex = -1;
                    var dragMode = DragDropEffects.Move;

                    // Snapshot taken here because OnDragEnter overwrites model.PFResource and the
                    // displayed tasks during the drag.
                    OriginalResource = model.PFResource;
                    OriginalResourcePlannedItem = new ObservableCollection<IVirtualChild>();
                    foreach (BaseVisualChild pItem in model.CTasks)
                    {
                        OriginalResourcePlannedItem.Add(pItem);
                    }
                    if (model.AlternativeResources != null)
                    {
                        alternativeResources = model.AlternativeResources.ToList();
                    }
                    // DoDragDrop runs until the drop or cancel; the payload is the row under the
                    // pointer, but the drop handler works from selectedItemsForAlternativeResource
                    // and model.SelectedItems instead.
                    DragDrop.DoDragDrop(this, tView, dragMode);
                }
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }
        /// <summary>
        /// Walks up the visual tree from the given element and returns the first ancestor of type
        /// T, starting with the parent. A Run is not a Visual, so it returns null immediately
        /// instead of calling GetParent on it; any exception also gives null.
        /// </summary>
        private static T FindParent<T>(DependencyObject dependencyObject) where T : DependencyObject
        {
            try
            {
                if (dependencyObject is System.Windows.Documents.Run)
                    return null;

                var parent = VisualTreeHelper.GetParent(dependencyObject);
                if (parent == null)
                    return null;
                var parentT = parent as T;
                return parentT ?? FindParent<T>(parent);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Handles the drop in three cases. If an alternative resource was entered and there is no
        /// target row, or the target list is empty, the items are appended to the new resource. If
        /// an alternative was entered and a row was hit, the items are inserted at that row.
        /// Otherwise the selected items are reordered within the current resource.
        /// </summary>
        private void ResourceTasksDataGrid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                var pos = new GetPosition(e.GetPosition);
                var rowIndex = GetCurrentRowIndex(pos);
                // Starts as the drop row; in the reorder branch it drops to the smallest original
                // position of the moved items, and it is the start point passed to the final
                // ClearDurationGap.
                var index = rowIndex;
                var model = DataContext as ResourcePlanningModel;
                // Copied into a local so the Task.Run lambdas keep the resource after the finally
                // block clears the field.
                var targetAlternativeResource = currentAlternativeResource;
                if (model != null && oldAlternativeIndex > -1)
                {
                    if (model.ResourceTasks == null ||
                        !model.ResourceTasks.Any() ||
                        rowIndex < 0)
                    {
                        model.Mode = ResourcePlanningModel.Behaviour.Normal;

                        // Smallest snapshot index among the moved items, -1 until the first is
                        // found; the source resource's gaps are closed from here.
                        int indexONewSource = -1;

                        if (currentAlternativeResource != null)
                        {
                            foreach (var item in selectedItemsForAlternativeResource)
                            {
                                if (item.Item.ExchangeData != null && item.Item.ExchangeData is ManufacturingOrderResources)
                                {
                                    // Looks for an alternative entry with the same resource code
                                    // and the same GUID as the item's own
                                    // ManufacturingOrderResources; its times are copied when it is
                                    // found, otherwise those of currentAlternativeResource are.
                                    var resource = model.Model?.AlternativeResources?.FirstOrDefault(p => p.ResourceCode == currentAlternativeResource.ResourceCode && p.GUID == (item.Item.ExchangeData as ManufacturingOrderResources).GUID);
                                    if (resource != null)
                                    {
                                        SetTimesConfiguration(resource, item.Item.ExchangeData as ManufacturingOrderResources);
                                        // model.DlhResource was already switched to the
                                        // alternative by OnDragEnter, so this reallocates the task
                                        // to the new resource.
                                        item.Item.ChangeAllocation(model.DlhResource, currentAlternativeResource);
                                        // Runs on the thread pool and is not awaited; the drop
                                        // continues without waiting for the details.
                                        Task.Run(() => item.UpdateAdditionalTaskDetails(targetAlternativeResource, model));
                                    }
                                    else
                                    {
                                        SetTimesConfiguration(currentAlternativeResource, item.Item.ExchangeData as ManufacturingOrderResources);
                                        item.Item.ChangeAllocation(model.DlhResource, currentAlternativeResource);
                                        Task.Run(() => item.UpdateAdditionalTaskDetails(targetAlternativeResource, model));
                                    }

                                }

                                // Example: if the moved items sit at snapshot positions 5 and then
                                // 2, indexONewSource becomes 5, then 2.
                                var newSourceIndex = GetIndexOf(OriginalResourcePlannedItem, item);
                                if (indexONewSource == -1)
                                {
                                    indexONewSource = newSourceIndex;
                                }
                                else if (newSourceIndex > -1)
                                {
                                    indexONewSource = indexONewSource > newSourceIndex ? newSourceIndex : indexONewSource;
                                }

                                OriginalResourcePlannedItem.RemoveAt(newSourceIndex);
                                // Position is read before the add, so it holds the item's index in
                                // the target CTasks before it is appended.
                                item.Position = GetIndexOf(model.CTasks, item);
                                model.ResourceTasks.Add(item);
                                // ResourceTasks, CTasks and AllResourceTasks are all appended
                                // together so their entries stay aligned.
                                model.CTasks.Add(new BaseVisualChild(item));
                                model.AllResourceTasks.Add(item);
                            }
                        }

                        // Closes the gaps left in the source resource, starting at the earliest
                        // position that was vacated.
                        model.ClearDurationGap(OriginalResourcePlannedItem.Select(p => p.Data as PlannedItem).ToList(), indexONewSource);

                        // Reselects the moved items; this raises SelectionRowChanged, which
                        // rebuilds model.SelectedItems.
                        foreach (var item in selectedItemsForAlternativeResource)
                        {
                            ResourceTasksDataGrid.SelectedItems.Add(item);
                        }

                        // Saves the order of both resources: the source from the trimmed snapshot,
                        // the target from its CTasks.
                        OriginalResource.SetPlanningItemsOrder(OriginalResourcePlannedItem.Select(p => p.Data as PlannedItem));
                        model.PFResource.SetPlanningItemsOrder(model.CTasks.Select(p => p.Data as PlannedItem));
                        OriginalResourcePlannedItem = null;
                        // With AutoReschedule on, only the Task-type items' tasks are ordered on
                        // the current DlhResource starting at PlannerDate.
                        if (model.AutoReschedule)
                        {
                            var tasks = model.CTasks
                                .Where(p => (p.Data as PlannedItem).ItemType == PlannedItemType.Task)
                                .Select(p => (p.Data as PlannedItem).Task).ToList();
                            model.Model.OrderTask(tasks, model.DlhResource, model.PlannerDate, model.Model.TaskManager);

                            model.Mode = ResourcePlanningModel.Behaviour.Normal;
                        }
                        model.ClearDurationGap(model.AllResourceTasks.ToList(), index);
                        model.OnSelectedResourceChanged();
                        // Shortages are refreshed only in this append branch.
                        model.Model.ShortageManager.RefreshShortages(false);
                        return;
                    }
                }

                // In a reorder, dropping below the last row targets the last index. Example: with
                // 8 tasks and a drop on empty space, rowIndex becomes 7.
                if (rowIndex < 0)
                {
                    rowIndex = model.ResourceTasks.Count - 1;
                }
                if (this.rowIndex < 0)
                {
                    return;
                }
                if (rowIndex < 0)
                {
                    return;
                }
                // Dropping back onto the starting row of the same resource changes nothing.
                if (rowIndex == this.rowIndex && oldAlternativeIndex == -1)
                {
                    return;
                }
                if (rowIndex == ResourceTasksDataGrid.Items.Count)
                {
                    MessageBox.Show("This row-index cannot be drop");
                    return;
                }
                // Insert branch: the same steps as the append branch, but each item goes in at the
                // drop row.
                if (model != null && oldAlternativeIndex > -1)
                {
                    model.Mode = ResourcePlanningModel.Behaviour.Normal;

                    int indexOfNewSource = -1;

                    if (currentAlternativeResource != null)
                    {
                        foreach (var item in selectedItemsForAlternativeResource)
                        {
                            if (item.Item.ExchangeData != null && item.Item.ExchangeData is ManufacturingOrderResources)
                            {
                                var resource = model.Model?.AlternativeResources?.FirstOrDefault(p => p.ResourceCode == currentAlternativeResource.ResourceCode && p.GUID == (item.Item.ExchangeData as ManufacturingOrderResources).GUID);
                                if (resource != null)
                                {
                                    SetTimesConfiguration(resource, item.Item.ExchangeData as ManufacturingOrderResources);
                                    Task.Run(() => item.UpdateAdditionalTaskDetails(targetAlternativeResource, model));
                                }
                                else
                                {
                                    SetTimesConfiguration(currentAlternativeResource, item.Item.ExchangeData as ManufacturingOrderResources);
                                    Task.Run(() => item.UpdateAdditionalTaskDetails(targetAlternativeResource, model));
                                }

                                // Unlike the append branch, the allocation here receives the
                                // item's own ManufacturingOrderResources, which just received the
                                // copied times.
                                item.Item.ChangeAllocation(model.DlhResource, item.Item.ExchangeData as ManufacturingOrderResources);
                            }

                            var newSourceIndex = GetIndexOf(OriginalResourcePlannedItem, item);
                            if (indexOfNewSource == -1)
                            {
                                indexOfNewSource = newSourceIndex;
                            }
                            else if (newSourceIndex > -1)
                            {
                                indexOfNewSource = indexOfNewSource > newSourceIndex ? newSourceIndex : indexOfNewSource;
                            }

                            OriginalResourcePlannedItem.RemoveAt(newSourceIndex);

                            item.Position = GetIndexOf(model.CTasks, item);
                            // Every item is inserted at the same rowIndex, so later items land
                            // above earlier ones. Example: A then B inserted at 3 leaves B at 3
                            // and A at 4.
                            model.ResourceTasks.Insert(rowIndex, item);
                            model.CTasks.Insert(rowIndex, new BaseVisualChild(item));
                            model.AllResourceTasks.Insert(rowIndex, item);
                        }
                    }

                    model.ClearDurationGap(OriginalResourcePlannedItem.Select(p => p.Data as PlannedItem).ToList(), indexOfNewSource);

                    foreach (var item in selectedItemsForAlternativeResource)
                    {
                        ResourceTasksDataGrid.SelectedItems.Add(item);
                    }

                    OriginalResource.SetPlanningItemsOrder(OriginalResourcePlannedItem.Select(p => p.Data as PlannedItem));
                    model.PFResource.SetPlanningItemsOrder(model.CTasks.Select(p => p.Data as PlannedItem));
                    OriginalResourcePlannedItem = null;
                    if (model.AutoReschedule)
                    {
                        var tasks = model.CTasks
                            .Where(p => (p.Data as PlannedItem).ItemType == PlannedItemType.Task)
                            .Select(p => (p.Data as PlannedItem).Task).ToList();
                        model.Model.OrderTask(tasks, model.DlhResource, model.PlannerDate, model.Model.TaskManager);

                        model.Mode = ResourcePlanningModel.Behaviour.Normal;
                    }
                    model.ClearDurationGap(model.AllResourceTasks.ToList(), index);
                    model.OnSelectedResourceChanged();
                }
                else if (model != null && model.SelectedItems != null && model.SelectedItems.Any())
                {
                    model.Mode = ResourcePlanningModel.Behaviour.Normal;
                    var items = new List<PlannedItem>(model.SelectedItems);
                    // Items are processed in their current grid order so that advancing rowIndex
                    // keeps their relative order.
                    items = items.OrderBy(d => model.ResourceTasks.IndexOf(d)).ToList();
                    ResourceTasksDataGrid.SelectedItems.Clear();
                    // The flag stays true for the whole move loop and is cleared before the order
                    // is saved.
                    model.BlockSendPippedMessage = true;
                    foreach (var item in items)
                    {
                        item.Position = GetIndexOf(model.CTasks, item);
                        if (item.Position >= 0)
                        {
                            // Lowers index to the smallest original position, so gaps are cleared
                            // from the earliest affected row.
                            index = index > item.Position ? item.Position : index;
                        }

                        // Example moving down: items at 1 and 2 are dropped on row 5. The first is
                        // removed and inserted at 5, and rowIndex stays 5. The second, now at 1,
                        // is also inserted at 5, which pushes the first to 4, so their order is
                        // kept. Moving up, items at 6 and 7 dropped on 2 go to 2 and then 3,
                        // because rowIndex advances.
                        int currentIndex = model.ResourceTasks.IndexOf(item);
                        if (currentIndex != rowIndex)
                        {
                            model.ResourceTasks.RemoveAt(currentIndex);
                            model.ResourceTasks.Insert(rowIndex, item);
                            // CTasksMove repeats the same move in CTasks so it stays aligned with
                            // ResourceTasks.
                            model.CTasksMove(currentIndex, rowIndex);
                        }

                        if (currentIndex >= rowIndex)
                            rowIndex++;

                        ResourceTasksDataGrid.SelectedItems.Add(item);
                    }
                    foreach (var item in items)
                    {
                        ResourceTasksDataGrid.SelectedItems.Add(item);
                    }
                    model.BlockSendPippedMessage = false;
                    // Saves the new order on the current resource before any rescheduling.
                    model.PFResource.SetPlanningItemsOrder(model.CTasks.Select(p => p.Data as PlannedItem));
                    if (model.AutoReschedule)
                    {
                        var tasks = model.CTasks
                            .Where(p => (p.Data as PlannedItem).ItemType == PlannedItemType.Task)
                            .Select(p => (p.Data as PlannedItem).Task).ToList();
                        model.Model.OrderTask(tasks, model.DlhResource, model.PlannerDate, model.Model.TaskManager);

                        model.Mode = ResourcePlanningModel.Behaviour.Normal;
                    }
                    model.ClearDurationGap(model.AllResourceTasks.ToList(), index);
                    model.OnSelectedResourceChanged();
                }
            }
            catch (Exception exception)
            {
                ExceptionHanlder.AddErrorToEventLog(exception.Message, exception);
            }
            finally
            {
                // Cleared whatever the outcome, so the next drag starts without a stale
                // alternative.
                currentAlternativeResource = null;
            }
        }

        /// <summary>
        /// Copies the run, setup, queue and stock rate types and values, the number of resources
        /// and the cycle capacity from the first argument onto the second, changing the second
        /// object in place. The parameter hides the field of the same name.
        /// </summary>
        private void SetTimesConfiguration(ManufacturingOrderResources currentAlternativeResource, ManufacturingOrderResources manufacturingOrderResources)
        {
            manufacturingOrderResources.RunRateType = currentAlternativeResource.RunRateType;
            manufacturingOrderResources.RunValue = currentAlternativeResource.RunValue;
            manufacturingOrderResources.SetupRateType = currentAlternativeResource.SetupRateType;
            manufacturingOrderResources.SetupValue = currentAlternativeResource.SetupValue;
            manufacturingOrderResources.QueueRateType = currentAlternativeResource.QueueRateType;
            manufacturingOrderResources.QueueValue = currentAlternativeResource.QueueValue;
            manufacturingOrderResources.StockRateType = currentAlternativeResource.StockRateType;
            manufacturingOrderResources.StockValue = currentAlternativeResource.StockValue;
            manufacturingOrderResources.NumberOfResources = currentAlternativeResource.NumberOfResources;
            manufacturingOrderResources.CycleCapacity = currentAlternativeResource.CycleCapacity;
        }

        /// <summary>
        /// True when the pointer position, taken relative to the visual, lies inside its descendant
        /// bounds; any exception, including one from a null visual, gives false.
        /// </summary>
        private bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            try
            {
                var rect = VisualTreeHelper.GetDescendantBounds(theTarget);
                var point = position((IInputElement)theTarget);

                return rect.Contains(point);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// ContainerFromIndex returns null for a row whose container has not been generated, for
        /// example one scrolled out of view under virtualization.
        /// </summary>
        private DataGridRow GetRowItem(int index)
        {
            return ResourceTasksDataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        /// <summary>
        /// Scans the rows in order and returns the first whose bounds contain the pointer, or -1.
        /// Rows without a container fail the hit test and are skipped.
        /// </summary>
        private int GetCurrentRowIndex(GetPosition pos)
        {
            try
            {
                var curIndex = -1;
                for (var i = 0; i < ResourceTasksDataGrid.Items.Count; ++i)
                {
                    var itm = GetRowItem(i);
                    if (GetMouseTargetRow(itm, pos))
                    {
                        curIndex = i;
                        break;
                    }
                }
                return curIndex;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// On entering an alternative resource item during a drag, switches the planner to that
        /// resource. It matches the resource by ResourceCode in model.AllResources and finds the
        /// entry's index by reference in AlternativeResources. It acts only when that index differs
        /// from the last one, so entering the same item again does nothing. All exceptions are
        /// swallowed.
        /// </summary>
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                var listBoxItem = sender as ListBoxItem;
                var resource = listBoxItem.DataContext as ManufacturingOrderResources;
                var model = DataContext as ResourcePlanningModel;

                if (resource != null && model != null)
                {
                    var foundedRsc = model.AllResources.Where(r => r.ResourceCode.Equals(resource.ResourceCode)).FirstOrDefault();

                    if (foundedRsc != null)
                    {
                        var newSelectedAlternativeResourceIndex = System.Array.FindIndex(model.AlternativeResources, r => r == resource);

                        if (newSelectedAlternativeResourceIndex != oldAlternativeIndex)
                        {
                            if (model.AlternativeResources != null && model.AlternativeResources.Any(p => p.ResourceCode == foundedRsc.ResourceCode))
                            {
                                // The first alternative with a matching code becomes the drop
                                // target read by the drop handler.
                                currentAlternativeResource = model.AlternativeResources.First(p => p.ResourceCode == foundedRsc.ResourceCode);
                            }

                            // SelectedTask is saved and restored around the PFResource assignment.
                            var selectedItem = model.SelectedTask;
                            model.PFResource = foundedRsc;
                            model.SelectedTask = selectedItem;

                            // Finds, on the ResourceManager's dispatcher at Background priority,
                            // the DlhSoft resource whose Item is the new PFResource; Invoke waits
                            // for the result.
                            var dlhResource = (DlhSoft.Windows.Data.Resource)model.Model.ResourceManager.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background,
                                new ResourcePlanningModel.ReturnDelegate(() => model.Model.ResourceManager.Resources.FirstOrDefault(p => p.Item == model.PFResource)));

                            model.DlhResource = dlhResource;
                            // Recording the index makes the coming drop take an
                            // alternative-resource branch.
                            oldAlternativeIndex = newSelectedAlternativeResourceIndex;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Scroll changed.
        /// </summary>
        public void Scroller_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }

        /// <summary>
        /// Returns the index of the first child whose Data is the same reference as Data, or -1; ==
        /// on object compares references.
        /// </summary>
        private int GetIndexOf(ObservableCollection<IVirtualChild> collection, object Data)
        {
            int index = 0;
            foreach (IVirtualChild item in collection)
            {
                if (item.Data == Data)
                    return index;
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Depth-first search: each child is tested, then its own subtree is searched before the
        /// next sibling; returns the first match or null.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj)
        where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                var child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                    return (T)child;
                {
                    var childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        #region Column  width
        /// <summary>
        /// Default 80; a change adds the widths into TaskTileMinWidth through the shared callback.
        /// </summary>
        public static readonly DependencyProperty DateContentWidthProperty =
        DependencyProperty.Register("DateContentWidth",
             typeof(double),
             typeof(ResourcePlanner),
             new PropertyMetadata(80.0d, TileContentWidthChanged));
        public double DateContentWidth
        {
            get { return (double)GetValue(DateContentWidthProperty); }
            set { SetValue(DateContentWidthProperty, value); }
        }
        /// <summary>
        /// Default 60; uses the same callback as DateContentWidth.
        /// </summary>
        public static readonly DependencyProperty ToolContentWidthProperty =
        DependencyProperty.Register("ToolContentWidth",
             typeof(double),
             typeof(ResourcePlanner),
             new PropertyMetadata(60.0d, TileContentWidthChanged));
        public double ToolContentWidth
        {
            get { return (double)GetValue(ToolContentWidthProperty); }
            set
            {
                SetValue(ToolContentWidthProperty, value);
            }
        }
        /// <summary>
        /// Default 1200; it shares the callback, which ignores changes to this property itself.
        /// </summary>
        public static readonly DependencyProperty TaskTileMinWidthProperty =
        DependencyProperty.Register("TaskTileMinWidth",
             typeof(double),
             typeof(ResourcePlanner),
             new PropertyMetadata(1200.0d, TileContentWidthChanged));
        public double TaskTileMinWidth
        {
            get { return (double)GetValue(TaskTileMinWidthProperty); }
            set
            {
                SetValue(TaskTileMinWidthProperty, value);
            }
        }
        /// <summary>
        /// Each change to ToolContentWidth or DateContentWidth adds the three widths into
        /// TaskTileMinWidth. A change to TaskTileMinWidth itself does nothing here.
        /// </summary>
        private static void TileContentWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The guard prevents recursion, since the callback itself sets TaskTileMinWidth.
            // Example: from the defaults, setting ToolContentWidth to 70 gives 1200 + 70 + 80 =
            // 1350.
            if (e.Property == TaskTileMinWidthProperty)
                return;
            ResourcePlanner dataGrid = (ResourcePlanner)d;
            dataGrid.TaskTileMinWidth = dataGrid.TaskTileMinWidth + dataGrid.ToolContentWidth + dataGrid.DateContentWidth;
        }
        /// <summary>
        /// Int width with default 1392 and no change callback; only code in the same assembly can
        /// set it.
        /// </summary>
        public static readonly DependencyProperty TaskListContentMinWidthProperty =
        DependencyProperty.Register("TaskListContentMinWidth",
             typeof(int),
             typeof(ResourcePlanner),
             new PropertyMetadata(1392));
        public int TaskListContentMinWidth
        {
            get { return (int)GetValue(TaskListContentMinWidthProperty); }
            internal set
            {
                SetValue(TaskListContentMinWidthProperty, value);
            }
        }
        #endregion
    }


}
