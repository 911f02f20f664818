/*
 * Lets the user drag a task bar, or its setup, queue or stock part, on a DlhSoft Gantt chart; Role
 * picks which value the drag edits. On DragStarted it works out whether it sits in a resource row
 * or a task row, selects the task, stores the tasks to move with their starting values in
 * TaksInfos, and for a single-task start drag in a resource row builds a magnet helper from
 * neighbouring task intervals. Each DragDelta auto-scrolls near the viewport edges and updates the
 * stored tasks in order, each next start chained from the previous task's finish. DragCompleted
 * registers one TaskMoveAction per stored task with the model's command manager, then refreshes
 * the resource chart, shortages and the resource brush. Each drag handler logs its exceptions
 * instead of letting them escape.
 */
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Data.Finals;
using CylaLia.ProcessForce.Gantt;
using CylaLia.ProcessForce.Gantt.CalendarHelper;
using CylaLia.ProcessForce.Gantt.My_Code;
using CylaLia.ProcessForce.Gantt.NEW.CalendarHelpers;
using CylaLia.ProcessForce.Gantt.NEW.Commands;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.CustomUI;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.State.Data;
using CylaLia.ProcessForce.Gantt.NEW.Tools;
using CylaLia.ProcessForce.Gantt.newone.CustomUI;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.ui.UserControls.PF;
using CylaLia.ProcessForce.Scheduling;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs
{
    /// <summary>
    /// Thumb whose three drag events must run in order: DragStarted fills TaksInfos and
    /// MagnetManager, DragDelta reads them, and DragCompleted records commands and clears the
    /// magnet.
    /// </summary>
    public class PFTaskThumb : Thumb
    {
        /// <summary>
        /// Resource is chosen when the DataContext is not a Task, as with an Assignment in a
        /// resource row; Taks is chosen when the DataContext is a Task.
        /// </summary>
        private enum ParentType
        {
            Resource,
            Taks
        }

        /// <summary>
        /// Model is read on drag completion to flip AssignmentsChanged and to refresh the resource
        /// chart and shortages; when it is null those refreshes are skipped.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(GantModel), typeof(PFTaskThumb), new PropertyMetadata(null));

        public static readonly DependencyProperty UpdateScaleProperty = DependencyProperty.Register("UpdateScale", typeof(GanttChartViewUpdateScale), typeof(PFTaskThumb), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowPickerProperty = DependencyProperty.Register("ShowPicker", typeof(bool), typeof(PFTaskThumb), new PropertyMetadata(false));

        /// <summary>
        /// Defaults to UpdateStart; the same Role is used to build the start snapshot, to update
        /// values on each delta and to pick the end values to record, so it should not change
        /// during a drag.
        /// </summary>
        public static readonly DependencyProperty RoleProperty = DependencyProperty.Register("Role", typeof(ProcessForceDragRole), typeof(PFTaskThumb), new PropertyMetadata(ProcessForceDragRole.UpdateStart));

        public PFTaskThumb()
        {
        }

        public GantModel Model
        {
            get
            {
                return (GantModel)GetValue(ModelProperty);
            }
            set
            {
                SetValue(ModelProperty, value);
            }
        }

        /// <summary>
        /// Set by SetParentType at the start of each drag and read by selection, snapshot and
        /// completion logic.
        /// </summary>
        private ParentType Type { get; set; }

        /// <summary>
        /// Scrolls the chart sideways when the pointer is inside the outer 1% of the first
        /// ScrollViewer's viewport. For a viewport 800 wide, a pointer X below 8 scrolls left by 8
        /// and an X of 792 or more scrolls right by 8; calls made on each delta repeat the scroll
        /// while the pointer stays at the edge.
        /// </summary>
        private static void EnsureAutoScroll(GanttChartViewBase ganttChartViewBase)
        {
            var scroll = ganttChartViewBase.FindVisualChildren<ScrollViewer>().FirstOrDefault();

            if (scroll == null) return;

            var grid = ganttChartViewBase.FindVisualChildren<ItemsControl>().FirstOrDefault();

            if (grid == null)
                return;

            if (grid != null)
            {
                // The pointer is measured against the first ItemsControl under the chart, then
                // shifted by the negative scroll offsets so it can be compared with the viewport
                // width.
                var pos = Mouse.GetPosition(grid);
                pos.Offset(-scroll.HorizontalOffset, -scroll.VerticalOffset);

                if (pos.X < scroll.ViewportWidth * 0.01)
                {
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset - scroll.ViewportWidth * 0.01);
                }
                else if (pos.X >= scroll.ViewportWidth * 0.99)
                {
                    scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + scroll.ViewportWidth * 0.01);
                }
            }
        }

        public GanttChartViewUpdateScale UpdateScale
        {
            get
            {
                return (GanttChartViewUpdateScale)GetValue(UpdateScaleProperty);
            }
            set
            {
                SetValue(UpdateScaleProperty, value);
            }
        }

        public bool ShowPicker
        {
            get
            {
                return (bool)GetValue(ShowPickerProperty);
            }
            set
            {
                SetValue(ShowPickerProperty, value);
            }
        }

        public ProcessForceDragRole Role
        {
            get
            {
                return (ProcessForceDragRole)GetValue(RoleProperty);
            }
            set
            {
                SetValue(RoleProperty, value);
            }
        }

        /// <summary>
        /// Handlers are detached before being attached, so applying the template more than once
        /// leaves exactly one subscription per event.
        /// </summary>
        public override void OnApplyTemplate()
        {
            DragStarted -= PFTaskThumb_DragStartedNew;
            DragDelta -= ProcessForceUpdateDurationThumb_DragDeltaNewII;
            DragCompleted -= PFTaskThumb_DragCompleted;
            PreviewMouseLeftButtonUp -= MouseLeftButtonUp;

            base.OnApplyTemplate();

            DragStarted += PFTaskThumb_DragStartedNew;
            DragDelta += ProcessForceUpdateDurationThumb_DragDeltaNewII;
            DragCompleted += PFTaskThumb_DragCompleted;
            PreviewMouseLeftButtonUp += MouseLeftButtonUp;
        }

        void MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The draggingAllowed guard returns before anything is recorded or refreshed.
        /// </summary>
        void PFTaskThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            try
            {
                if (!draggingAllowed)
                    return;

                // Records the values reached at the end of the drag, using the start values stored
                // when the drag began.
                RegisterAction();
                MagnetManager = null;
                if (Model != null)
                {
                    // Flipping rather than setting the flag makes its value change on every
                    // completed drag.
                    Model.AssignmentsChanged = !Model.AssignmentsChanged;

                    if (Model.ShowResourceChart)
                        Model.ResourceChart.CalculateData();
                    Model.ShortageManager.RefreshShortages(false);
                }

                // In a resource row the enclosing ExtendedResource has its external brush
                // refreshed after the tasks have moved.
                if (Type == ParentType.Resource)
                {
                    var er = UIHelpers.FindObject(this, typeof(ExtendedResource)) as ExtendedResource;
                    er.RefreshExternalBrush();
                }
            }
            catch (Exception exc)
            {
                ExceptionHanlder.AddErrorToEventLog("PFTaskThumb_DragCompleted ", exc);
            }
        }

        /// <summary>
        /// One entry per task that moves in the current drag, replaced at each drag start; for a
        /// multi-task start drag its order is finish order, which DragDelta relies on to chain
        /// starts.
        /// </summary>
        private List<TaskMovingInfo> TaksInfos;
        /// <summary>
        /// Builds TaksInfos with each task's starting value for the current Role. Tasks whose
        /// CanMove is false for that role get no entry, so they are neither moved nor recorded.
        /// </summary>
        private void SaveStartActionParameters()
        {
            var task = GetTask();
            var item = task.Item as IPFTaskItem;
            TaksInfos = new List<TaskMovingInfo>();

            // Only a start drag in a resource row can move several selected tasks together; every
            // other case moves just the dragged task.
            if (Type == ParentType.Resource && Role == ProcessForceDragRole.UpdateStart)
            {
                var rs = (ExtendedResource)UIHelpers.FindObject(this, typeof(ExtendedResource));

                // When the dragged task is part of the resource's selection, all selected tasks
                // move together and keep their working-time gaps.
                if (rs.SelectedTasks.Contains(task))
                {
                    DateTime lastTaskStart = DateTime.MinValue;

                    // Sorted by finish so each entry's gap is measured from the previous entry's
                    // finish. Example: A 8:00–10:00, B 11:00–13:00, C 12:00–14:00 give A a zero
                    // gap, B the effort from 10:00 to 11:00 (1 h if working), and C a zero gap
                    // because it starts before 13:00.
                    foreach (var tsk in rs.SelectedTasks.OrderBy(p => p.Finish))
                    {
                        var current = tsk.Item as IPFTaskItem;

                        if (!current.CanMove(this.Role))
                            continue;

                        TaskMovingInfo minfo = new TaskMovingInfo();
                        minfo.Task = tsk.Item as IPFTaskItem;
                        minfo.DlhTask = tsk;
                        minfo.ValueFrom = tsk.Start;

                        // The first movable task has no predecessor; it is marked First and
                        // follows the pointer itself during the drag.
                        if (lastTaskStart == DateTime.MinValue)
                        {
                            minfo.First = true;
                            minfo.Diference = TimeSpan.Zero;
                        }
                        else
                        {
                            minfo.First = false;
                            // This compares the current task's start with the previous finish.
                            if (minfo.Task.Start <= lastTaskStart)
                                minfo.Diference = TimeSpan.Zero;
                            else if (lastTaskStart <= minfo.Task.Start)
                                minfo.Diference = minfo.DlhTask.Schedule.GetEffort(lastTaskStart, minfo.Task.Start);
                            else
                                minfo.Diference = minfo.DlhTask.Schedule.GetEffort(minfo.Task.Start, lastTaskStart).Negate();
                        }
                        // Despite its name, lastTaskStart holds the previous entry's finish, the
                        // reference for the next gap.
                        lastTaskStart = minfo.Task.Finish;

                        TaksInfos.Add(minfo);
                    }
                }
                else
                {
                    // Dragging a task outside the selection clears the whole selection and moves
                    // only that task.
                    foreach (var tsk in rs.SelectedTasks)
                        (tsk.Item as IPFTaskItem).IsSelected = false;
                    rs.SelectedTasks.Clear();

                    if (item.CanMove(this.Role))
                    {
                        TaskMovingInfo minfo = new TaskMovingInfo();
                        minfo.Task = item;
                        minfo.DlhTask = task;
                        minfo.ValueFrom = item.Start;
                        TaksInfos.Add(minfo);
                    }
                }
            }
            else
            {
                // In a task row, or for non-start roles, a single entry is stored; a task that
                // cannot move returns with TaksInfos left empty, so deltas and completion do
                // nothing.
                switch (Role)
                {
                    case ProcessForceDragRole.UpdateStart:
                        {
                            if (!item.CanMove(this.Role))
                                return;

                            TaskMovingInfo minfo = new TaskMovingInfo()
                            {
                                Task = item,
                                DlhTask = task,
                                ValueFrom = item.Start
                            };

                            TaksInfos.Add(minfo);
                            break;
                        }

                    case ProcessForceDragRole.UpdateSetup:
                        {
                            if (!item.CanMove(this.Role))
                                return;

                            // Setup drags store two starting values, the setup effort and the run
                            // start time, so both can be recorded as one action.
                            TaskMovingInfo minfo = new TaskMovingInfo()
                            {
                                Task = item,
                                DlhTask = task,
                                ValueFrom = item.SetupEffort,
                                ValueFrom2 = item.RunStartTime
                            };

                            TaksInfos.Add(minfo);
                            break;
                        }

                    case ProcessForceDragRole.UpdateQueue:
                        {
                            if (!item.CanMove(this.Role))
                                return;

                            TaskMovingInfo minfo = new TaskMovingInfo()
                            {
                                Task = item,
                                DlhTask = task,
                                ValueFrom = item.QueueStartTime
                            };

                            // The queue start and duration are also kept in fields because each
                            // queue delta is computed from these start values, not from the
                            // already updated ones.
                            StartQueueTime = item.QueueStartTime;
                            StartQueueDuration = item.QueueDuration;
                            TaksInfos.Add(minfo);
                            break;
                        }

                    case ProcessForceDragRole.UpdateStock:
                        {
                            if (!item.CanMove(this.Role))
                                return;

                            TaskMovingInfo minfo = new TaskMovingInfo()
                            {
                                Task = item,
                                DlhTask = task,
                                ValueFrom = item.StockEndTime
                            };

                            TaksInfos.Add(minfo);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Marks the dragged task as selected before the snapshot is taken, since
        /// SaveStartActionParameters checks the resource's selection.
        /// </summary>
        private void SetSelection(Task task)
        {
            switch (Type)
            {
                case ParentType.Resource:
                    IPFTaskItem item = task.Item as IPFTaskItem;
                    // The item's Finish is copied from the chart task before selection changes.
                    item.Finish = task.Finish;

                    ExtendedResource resource = (ExtendedResource)UIHelpers.FindObject(this, typeof(ExtendedResource));

                    // Only when the selected item changes: the old one is deselected and the tasks
                    // two levels below its MorTask lose IsRelatedWithSelection, then the new item
                    // and its tasks at that level gain it.
                    if (resource.SelectedTask != item)
                    {
                        if (resource.SelectedTask != null)
                        {
                            resource.SelectedTask.IsSelected = false;
                            foreach (TaskItem tsk in resource.SelectedTask.MorTask.Childs.SelectMany(p => p.Childs).ToArray())
                                tsk.IsRelatedWithSelection = false;
                        }

                        item.IsSelected = true;
                        resource.SelectedTask = item;

                        foreach (TaskItem tsk in item.MorTask.Childs.SelectMany(p => p.Childs).ToArray())
                            tsk.IsRelatedWithSelection = true;
                    }
                    break;

                // In a task row, selection goes straight to the enclosing ExtendedGantt.
                case ParentType.Taks:
                    TaskGanttChart gantt = (ExtendedGantt)UIHelpers.FindObject(this, typeof(ExtendedGantt));
                    gantt.SelectedTask = task;
                    break;
            }
        }

        /// <summary>
        /// A Task DataContext is used directly; anything else is treated as an Assignment whose
        /// ParentEntity is the task.
        /// </summary>
        private Task GetTask()
        {
            Task task;
            if (this.DataContext is Task)
                task = this.DataContext as Task;
            else
                task = (this.DataContext as Assignment).ParentEntity as Task;
            return task;
        }

        private bool draggingAllowed = true;

        /// <summary>
        /// Builds one TaskMoveAction per stored entry, pairing the value saved at drag start with
        /// the current value for the same property, and registers it with the command manager of
        /// the chart's DataContext model.
        /// </summary>
        private void RegisterAction()
        {
            foreach (TaskMovingInfo minfo in TaksInfos)
            {
                var gantt = (GanttChartViewBase)UIHelpers.FindObject(this, typeof(GanttChartViewBase));

                // Setup uses both value pairs; the other roles fill only ValueTo and leave the
                // second pair at its stored value.
                switch (Role)
                {
                    case ProcessForceDragRole.UpdateStart:
                        minfo.ValueTo = minfo.Task.Start;
                        break;

                    case ProcessForceDragRole.UpdateSetup:
                        minfo.ValueTo = minfo.Task.SetupEffort;
                        minfo.ValueTo2 = minfo.Task.RunStartTime;
                        break;

                    case ProcessForceDragRole.UpdateQueue:
                        minfo.ValueTo = minfo.Task.QueueStartTime;

                        break;

                    case ProcessForceDragRole.UpdateStock:
                        minfo.ValueTo = minfo.Task.StockEndTime;
                        break;
                }

                GantModel model = (GantModel)gantt.DataContext;
                TaskMoveAction action = new TaskMoveAction(minfo.Task, minfo.ValueFrom, minfo.ValueTo, minfo.ValueFrom2, minfo.ValueTo2, Role);

                model.CommandManager.RegisterCmmand(action);
            }
        }

        /// <summary>
        /// Must run before selection and snapshot, which both branch on Type.
        /// </summary>
        private void SetParentType()
        {
            if (this.DataContext is Task)
                Type = ParentType.Taks;
            else
                Type = ParentType.Resource;
        }

        /// <summary>
        /// Set only for a single-task start drag in a resource row, otherwise null, and cleared
        /// when the drag completes; UpdateTaskValues treats null as no snapping.
        /// </summary>
        private MovingMagnetHelper MagnetManager;

        /// <summary>
        /// Builds snapping intervals from the other tasks assigned to the same resource, found by
        /// matching ResourceCode. First throws when no resource matches; DragStarted catches and
        /// logs that.
        /// </summary>
        private void PrepareDataMagnet(GanttChartViewBase control)
        {
            if (Role == ProcessForceDragRole.UpdateStart && Type == ParentType.Resource && TaksInfos.Count == 1)
            {
                var dlhTask = GetTask();
                var mainTask = dlhTask.Item as IPFTaskItem;
                var rs = dlhTask.ParentManager.AssignableResourceManager.Resources.First(p => (p.Item as Resource).ResourceCode == (dlhTask.Item as TaskItem).ResourceCode);
                // Assignments of the dragged task itself are excluded so it never snaps to its own
                // bar.
                var ls = rs.Assignments.Where(p => p.ParentTask != dlhTask);

                List<TimeInterval> intervals = new List<TimeInterval>();

                foreach (Assignment asg in ls)
                {
                    IPFTaskItem parentTask = asg.ParentTask.Item as IPFTaskItem;

                    // Each qualifying task contributes its full start–finish range as a snap
                    // target.
                    if (CanAddTaskAsMagnetTask(mainTask, parentTask))
                    {
                        DateTime rangeStart = asg.ParentTask.Start;
                        DateTime rangeEnd = asg.ParentTask.Finish;

                        TimeInterval range = new TimeInterval(rangeStart, rangeEnd);
                        intervals.Add(range);
                    }
                }

                // The helper receives the intervals, the chart and the value 5.
                MagnetManager = new MovingMagnetHelper(5, intervals, control);
            }
            else
                MagnetManager = null;
        }

        /// <summary>
        /// Rejects a task as a magnet only when it shares the main task's
        /// ManufacturingOrderDocNumber, is not historical and has a different Parent; any one of
        /// the three checks passing makes it a snap target.
        /// </summary>
        private bool CanAddTaskAsMagnetTask(IPFTaskItem mainTask, IPFTaskItem taskToCheck)
        {
            if (mainTask.ManufacturingOrderDocNumber != taskToCheck.ManufacturingOrderDocNumber)
                return true;
            if (taskToCheck.HistoricalData)
                return true;
            if (mainTask.Parent == taskToCheck.Parent)
                return true;

            return false;
        }

        /// <summary>
        /// Order matters: Type must be set before selection and snapshot, and the magnet needs the
        /// finished TaksInfos count.
        /// </summary>
        private void PFTaskThumb_DragStartedNew(object sender, DragStartedEventArgs e)
        {
            try
            {
                SetParentType();

                Task task = GetTask();
                SetSelection(task);
                SaveStartActionParameters();
                PrepareDataMagnet((GanttChartViewBase)UIHelpers.FindObject(this, typeof(GanttChartViewBase)));
            }
            catch (Exception exc)
            {
                ExceptionHanlder.AddErrorToEventLog("PFTaskThumb_DragStarted ", exc);
            }
        }

        private TimeSpan StartQueueDuration;
        private DateTime StartQueueTime;

        /// <summary>
        /// Runs on each pointer move; with no stored entries nothing changes and no auto-scroll
        /// happens.
        /// </summary>
        private void ProcessForceUpdateDurationThumb_DragDeltaNewII(object sender, DragDeltaEventArgs e)
        {
            try
            {
                if (TaksInfos.Count > 0)
                {
                    var gantt = (GanttChartViewBase)UIHelpers.FindObject(this, typeof(GanttChartViewBase));
                    EnsureAutoScroll(gantt);

                    // MinValue marks that no task has been placed yet in this step, so the first
                    // entry is positioned from the pointer rather than from a predecessor.
                    DateTime lastTaskStart = DateTime.MinValue;

                    // Each call returns the finish that the next entry chains from; a task that
                    // cannot move passes the previous finish through unchanged.
                    foreach (var minfo in TaksInfos)
                        lastTaskStart = UpdateTaskValues(minfo, gantt, e, lastTaskStart);
                }
            }
            catch (Exception exc)
            {
                ExceptionHanlder.AddErrorToEventLog("DragDelta", exc);
            }
        }

        /// <summary>
        /// Applies one delta to one entry for the current Role and returns the finish used to chain
        /// the next entry. UpdateRun and any unhandled role return MinValue.
        /// </summary>
        private DateTime UpdateTaskValues(TaskMovingInfo minfo, GanttChartViewBase ganttChartViewBase, DragDeltaEventArgs e, DateTime LastEnd)
        {
            if (!minfo.Task.CanMove(this.Role))
                return LastEnd;

            switch (this.Role)
            {
                case ProcessForceDragRole.UpdateRun:
                    {
                        return DateTime.MinValue;
                    }

                case ProcessForceDragRole.UpdateStart:
                    {
                        lock (this)
                        {
                            DateTime start;
                            // The first entry, with LastEnd at MinValue or MaxValue, follows the
                            // pointer; every later entry starts at the previous finish plus its
                            // stored gap.
                            if (LastEnd == DateTime.MinValue || LastEnd == DateTime.MaxValue)
                            {
                                // The new start is the current start's chart position plus the
                                // horizontal change, snapped to a magnet interval when possible.
                                double posStart = ganttChartViewBase.GetPosition(minfo.DlhTask.Start) + e.HorizontalChange;
                                start = MagnetManager == null ? DateTime.MinValue : MagnetManager.CheckStart(posStart);

                                if (start == DateTime.MinValue)
                                {
                                    // With no start snap, the finish position is tried; a snapped
                                    // finish is turned into a start by going back the task's
                                    // effort through its schedule.
                                    double posEnd = ganttChartViewBase.GetPosition(minfo.DlhTask.Finish) + e.HorizontalChange;
                                    DateTime? resEnd = MagnetManager == null ? DateTime.MinValue : MagnetManager.CheckEnd(posEnd);
                                    if (resEnd != DateTime.MinValue)
                                        start = minfo.DlhTask.Schedule.GetStart(resEnd.Value, minfo.DlhTask.Effort);
                                    else
                                    {
                                        // With no snap at all, the raw position is converted to a
                                        // date.
                                        start = ganttChartViewBase.GetDateTime(posStart, false);
                                    }
                                }
                            }
                            else
                                start = LastEnd + minfo.Diference;

                            // The start is moved forward to working time and then held at MinStart
                            // or later. Example: a computed start of 7:00 before an 8:00 work day
                            // becomes 8:00, and a MinStart of 9:00 then makes it 9:00.
                            DateTime checkedStart = minfo.DlhTask.GetNextWorkTime(start);
                            DateTime finalStart = DateTime.MinValue;
                            try
                            {
                                if (minfo.DlhTask.MinStart == null || checkedStart > minfo.DlhTask.MinStart)
                                    finalStart = checkedStart;
                                else
                                    finalStart = minfo.DlhTask.MinStart.Value;

                                // Tasks with a freeze element are further clamped into
                                // PossibleTimeRange, lower bound first, so if the range is
                                // inverted the finish bound wins.
                                if (minfo.HasFreezeElement)
                                {
                                    if (minfo.PossibleTimeRange.Start > finalStart)
                                        finalStart = minfo.PossibleTimeRange.Start;
                                    if (finalStart > minfo.PossibleTimeRange.Finish)
                                        finalStart = minfo.PossibleTimeRange.Finish;
                                }
                                minfo.DlhTask.Start = finalStart;
                                // Read back from the task so linked tools receive the value the
                                // task actually holds after assignment.
                                finalStart = minfo.DlhTask.Start;

                                // Updating linked tools and dependency lags runs synchronously,
                                // so these updates are finished when the drag step returns.
                                System.Threading.Tasks.Task thread = new System.Threading.Tasks.Task(
                                    () =>
                                {
                                    try
                                    {
                                        if (minfo.Task.ToolManagmentAffected)
                                        {
                                            foreach (var task in minfo.Task.RelatedTools)
                                            {
                                                if (task != minfo.Task)
                                                {
                                                    task.Start = finalStart;
                                                }
                                            }
                                        }
                                        try
                                        {
                                            minfo.Task.UpdateDependencyLag(TaskItem.ChangeType.Start);
                                        }
                                        catch { }
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                                    }
                                }
                                );
                                thread.RunSynchronously();

                                // This finish is what the next entry's start is chained from.
                                return minfo.DlhTask.Finish;
                            }
                            catch (Exception ex)
                            {
                                // Failures are rethrown with the task content and the attempted
                                // start; DragDelta logs them, and the remaining entries are not
                                // updated in that step.
                                string commandErrorInfo = String.Format("{0} start {1}", minfo.DlhTask.Content, finalStart);
                                throw new Exception(commandErrorInfo, ex);
                            }
                        }
                    }

                case ProcessForceDragRole.UpdateSetup:
                    {
                        // The run start is moved by the drag, held no earlier than the task start
                        // and moved back to working time; setup effort is the working time between
                        // task start and run start. Example: start 8:00, run effort 4 h, run start
                        // dragged to 9:30 gives setup 1.5 h and total effort 5.5 h.
                        double xnew = ganttChartViewBase.GetPosition(minfo.Task.RunStartTime) + e.HorizontalChange;
                        DateTime runStartTime = ganttChartViewBase.GetDateTime(xnew, false);
                        if (runStartTime < minfo.DlhTask.Start)
                            runStartTime = minfo.DlhTask.Start;
                        runStartTime = minfo.DlhTask.GetPreviousWorkTime(runStartTime);
                        TimeSpan setEffort = minfo.DlhTask.ActualSchedule.GetEffort(minfo.DlhTask.Start, runStartTime);
                        if (setEffort >= TimeSpan.Zero)
                        {
                            minfo.DlhTask.Effort = setEffort + minfo.Task.RunEffort;
                            minfo.Task.SetupEffort = setEffort;
                            minfo.Task.RunStartTime = runStartTime;

                            if (minfo.Task.ToolManagmentAffected)
                            {
                                foreach (var task in minfo.Task.RelatedTools)
                                {
                                    if (task != minfo.Task)
                                    {
                                        task.Effort = setEffort + minfo.Task.RunEffort;
                                        task.SetupEffort = setEffort;
                                        task.RunStartTime = runStartTime;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With negative setup effort, setup is removed: effort equals the run
                            // effort and the run starts with the task.
                            minfo.DlhTask.Effort = minfo.Task.RunEffort;
                            minfo.Task.SetupEffort = TimeSpan.Zero;
                            minfo.Task.RunStartTime = minfo.DlhTask.Start;

                            if (minfo.Task.ToolManagmentAffected)
                            {
                                foreach (var task in minfo.Task.RelatedTools)
                                {
                                    if (task != minfo.Task)
                                    {
                                        task.Effort = minfo.Task.RunEffort;
                                        task.SetupEffort = TimeSpan.Zero;
                                        task.RunStartTime = minfo.DlhTask.Start;
                                    }
                                }
                            }
                        }
                        return minfo.DlhTask.Finish;
                    }

                case ProcessForceDragRole.UpdateQueue:
                    {
                        // Works from the queue start and duration saved at drag start. Example:
                        // queue start 10:00, duration 2 h, pointer moved to 9:00 gives a
                        // difference of 1 h and a duration of 3 h; with a task start of 12:00 the
                        // queue then starts at 9:00.
                        double xnew = ganttChartViewBase.GetPosition(StartQueueTime) + e.HorizontalChange;
                        DateTime newStart = ganttChartViewBase.GetDateTime(xnew, false);
                        TimeSpan queueDif = StartQueueTime - newStart;

                        TimeSpan newDuration = StartQueueDuration + queueDif;
                        DateTime srtTime = minfo.Task.Start - newDuration;

                        // A zero or negative duration collapses the queue to the task start with
                        // zero duration.
                        if (newDuration > TimeSpan.Zero)
                        {
                            minfo.Task.QueueStartTime = srtTime;
                            minfo.Task.QueueDuration = newDuration;
                        }
                        else
                        {
                            minfo.Task.QueueStartTime = minfo.DlhTask.Start;
                            minfo.Task.QueueDuration = TimeSpan.Zero;
                        }

                        System.Threading.Tasks.Task thread = new System.Threading.Tasks.Task(
                            () =>
                            {
                                minfo.Task.UpdateDependencyLag(TaskItem.ChangeType.Queue);
                            }
                        );
                        // Unlike the start case, this lag update is started rather than run
                        // synchronously, so the drag step can return before it finishes; any
                        // exception it throws is not caught inside the lambda.
                        thread.Start();

                        return minfo.DlhTask.Finish;
                    }

                case ProcessForceDragRole.UpdateStock:
                    {
                        // Stock time runs from the task finish to the dragged end, and the end is
                        // never placed before the finish. When the end is clamped to the finish,
                        // StockDuration is set to zero.
                        double xnew = ganttChartViewBase.GetPosition(minfo.Task.StockEndTime) + e.HorizontalChange;
                        // Example: a finish at 16:00 and an end dragged to 18:00 give a
                        // StockDuration of 2 h; an end dragged to 15:00 is set to 16:00 with zero
                        // duration.
                        DateTime newEnd = ganttChartViewBase.GetDateTime(xnew, false);

                        if (newEnd >= minfo.DlhTask.Finish)
                        {
                            minfo.Task.StockEndTime = newEnd;
                            minfo.Task.StockDuration = (newEnd - minfo.DlhTask.Finish);
                        }
                        else
                        {
                            minfo.Task.StockEndTime = minfo.DlhTask.Finish;
                            minfo.Task.StockDuration = TimeSpan.Zero;
                        }

                        // The lag update is started without waiting, and its exceptions are logged
                        // inside the task because DragDelta's handler cannot catch them.
                        System.Threading.Tasks.Task thread = new System.Threading.Tasks.Task(
                        () =>
                        {
                            try
                            {
                                minfo.Task.UpdateDependencyLag(TaskItem.ChangeType.Stock);
                            }
                            catch (Exception ex)
                            {
                                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                            }
                        }
                       );
                        thread.Start();

                        return minfo.DlhTask.Finish;
                    }
            }
            // Reached only for roles not handled above; MinValue makes the next entry follow the
            // pointer as if it came first.
            return DateTime.MinValue;
        }
    }
}
