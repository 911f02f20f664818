using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.ScheduleManager;
using CylaLia.ProcessForce.Scheduling.Settings;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;
using CylaLia.ProcessForce.Gantt.NEW.Data.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.ProcessForce;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.TimeIntervals;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.CalendarUtils;
using CylaLia.ProcessForce.Gantt.NEW.Helpers;
using DlhSoft.Data.Controls.ComponentModel;
using DlhSoft.Windows.Data;
using Xceed.Wpf.Toolkit.Core.Converters;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.CalendarUtils.ModaledModel;
using System.Linq.Expressions;
using CylaLia.ProcessForce.Gantt.NEW.Data.Base;
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    /// <summary>
    /// All members are static apart from the two nested data classes, so a run's state lives in the
    /// static fields and in the OverloadManager passed to OrderTask.
    /// </summary>
    public  class TaskMovingManager
    {
        /// <summary>
        /// One unit of rescheduling work: the dragged entry gantt task, the root of its parent
        /// chain, related manufacturing-order gantt tasks that may own path operations, and the
        /// ordered operations to recalculate. The accessors that read Item from gantt tasks run
        /// directly on the entry task's dispatcher thread and go through a synchronous
        /// Dispatcher.Invoke from any other thread.
        /// </summary>
        public class PathCalculationItem
        {
            /// <summary>
            /// Resolves through GetMorPFTaskItem, so it can block while the dispatcher thread runs
            /// the read.
            /// </summary>
            public string MorDocNumber { get { return GetMorPFTaskItem().ManufacturingOrderDocNumber; } }

            /// <summary>
            /// Comma-joined distinct DocNum values of the alternative manufacturing orders, in
            /// first-seen order; DocNums 10, 12, 10 give "10,12". Substring drops the trailing
            /// comma, so at least one alternative task is required: with none, the length passed is
            /// -1 and Substring throws. Each alternative's Item is expected to be a TaskItem whose
            /// ExchangeData is a ManufacturingOrder.
            /// </summary>
            public string GroupID
            {
                get
                {
                    var docEntries =
                        AlternativeMorsDhlTasks.Select(p => (p.Item as TaskItem).ExchangeData as ManufacturingOrder)
                            .Select(p => p.DocNum).Distinct();
                    StringBuilder stb = new StringBuilder();
                    foreach (var de in docEntries)
                    {
                        stb.AppendFormat("{0},", de);
                    }
                    return stb.ToString().Substring(0,stb.ToString().Length-1);
                }
            }
            /// <summary>
            /// Ordered operations to recalculate. NormalizeCalculationPath clears and refills this
            /// same list in place, and RescheduleWithFreeze walks it in this order.
            /// </summary>
            public List<IOperationTask> PathToCalculate { get; set; }

            /// <summary>
            /// Root of the entry task's Parent chain, set with GetFirstTask in
            /// PrepareCalcilationItems; operations not found among its children are looked up in
            /// AlternativeMorsDhlTasks.
            /// </summary>
            public DlhSoft.Windows.Data.Task MorDhlTask { get; set; }

            /// <summary>
            /// Gantt tasks of the manufacturing orders whose DocEntry appears among the parents of
            /// the path operations. CopyAlternativeMorsBetweenPathItemsInGroup later merges these
            /// lists across every item in a group.
            /// </summary>
            public List<DlhSoft.Windows.Data.Task> AlternativeMorsDhlTasks { get; set; }

            /// <summary>
            /// The dragged gantt task this item was created for; its Dispatcher decides which
            /// thread the Item reads run on.
            /// </summary>
            public DlhSoft.Windows.Data.Task EntryTask { get; set; }

            public DlhSoft.Windows.Data.Task EntryOperationTask { get { if (EntryTask == null) return null; return EntryTask.Parent; } }

            /// <summary>
            /// Copied from HasLocked of the PathRetriver result for this item's entry operation in
            /// NormalizeCalculationPath.
            /// </summary>
            public bool ContainsFreeze { get; set; }
            /// <summary>
            /// Zero-based index among the movable entries only, so entries [movable, frozen,
            /// movable] get positions 0 and 1.
            /// </summary>
            public int Position { get; set; }


            /// <summary>
            /// Reads Item of MorDhlTask, which GetMorPFTaskItem runs on the dispatcher thread when
            /// needed. Returns null when there is no root task or its Item is not an IPFTaskItem.
            /// </summary>
            private object GetMorPFTaskItemTs()
            {
                if(MorDhlTask==null)
                    return null;
                return (MorDhlTask.Item as IPFTaskItem);
            }
            /// <summary>
            /// Reads directly when already on EntryTask's dispatcher thread, otherwise through
            /// Dispatcher.Invoke, which blocks until the UI thread has run the read. EntryTask must
            /// be set even though the value comes from MorDhlTask.
            /// </summary>
            public IPFTaskItem GetMorPFTaskItem()
            {
                if (Thread.CurrentThread == this.EntryTask.Dispatcher.Thread)
                    return GetMorPFTaskItemTs() as IPFTaskItem;
                else
                    return this.EntryTask.Dispatcher.Invoke(new ResultDelegate(GetMorPFTaskItemTs)) as IPFTaskItem;
            }

            /// <summary>
            /// Returns Item untyped so it fits ResultDelegate; GetEntryPFTaskItem casts the result.
            /// </summary>
            public object GetEntryPFTaskItemTs()
            {
                return (this.EntryTask.Item);
            }
            /// <summary>
            /// Yields null when the entry task has no parent operation task.
            /// </summary>
            public object GetEntryOperationPFTaskItemTs()
            {
                if (this.EntryTask.Parent == null)
                    return null;
                return (this.EntryTask.Parent.Item);
            }

            /// <summary>
            /// Returns null when EntryTask is unset; otherwise it uses the same thread switch as
            /// GetMorPFTaskItem.
            /// </summary>
            public IPFTaskItem GetEntryPFTaskItem()
            {
                if (this.EntryTask == null)
                    return null;
                if (this.EntryTask.Dispatcher.Thread == Thread.CurrentThread)
                    return EntryTask.Item as IPFTaskItem;
                else
                    return this.EntryTask.Dispatcher.Invoke(new ResultDelegate(GetEntryPFTaskItemTs)) as IPFTaskItem;
            }

            /// <summary>
            /// Reads EntryTask.Dispatcher first, so EntryTask must be set before calling.
            /// </summary>
            public IPFTaskItem GetEntryOperationPFTaskItem()
            {
                if (this.EntryTask.Dispatcher.Thread == Thread.CurrentThread)
                    return this.EntryTask == null ? null : (this.EntryTask.Parent.Item as IPFTaskItem);
                else
                    return this.EntryTask.Dispatcher.Invoke(new ResultDelegate(GetEntryOperationPFTaskItemTs)) as IPFTaskItem;
            }
            /// <summary>
            /// Scheduling-side manufacturing order behind the root gantt task, or null when the
            /// root item cannot be resolved; PrepareCalcilationItems hands it to
            /// GetPathToCalculate.
            /// </summary>
            public IManufacturingOrderTask GeSchedulingMORItem()
            {
                var mor = GetMorPFTaskItem();
                if (mor == null)
                    return null;
                return mor.ExchangeData as IManufacturingOrderTask;
            }
            /// <summary>
            /// Scheduling operation of the entry task's parent. RescheduleWithFreeze and
            /// NormalizeCalculationPath compare it by reference against path operations to find the
            /// entry.
            /// </summary>
            public IOperationTask GetEntryOperationSchedulingItem()
            {
                var content = GetEntryOperationPFTaskItem();
                if (content == null)
                    return null;
                return content.ExchangeData as IOperationTask;
            }

            /// <summary>
            /// Matches by reference on ExchangeData and returns the first child of the root item
            /// that carries the operation, or null.
            /// </summary>
            public IPFTaskItem GetOperationByInfo(IOperationTask task)
            {
                return this.GetMorPFTaskItem().Childs.FirstOrDefault(p=> p.ExchangeData==task);
            }
            /// <summary>
            /// Maps a scheduling operation to its gantt task. When the root does not hold the
            /// operation, or there is no root, and some alternative order owns it, the gantt child
            /// of the first alternative task holding that item is returned. Otherwise the lookup
            /// falls back to MorDhlTask's children and yields null when nothing matches. The
            /// parameter shadows the property of the same name, and callers pass that property.
            /// </summary>
            public DlhSoft.Windows.Data.Task GetOperatiponGantTaskByInfo(IOperationTask task, List<DlhSoft.Windows.Data.Task> AlternativeMorsDhlTasks)
            {
                var operation=GetOperationByInfo(task);
                if (operation == null || MorDhlTask==null)
                {
                    // Ownership is checked across every alternative before the narrower lookup,
                    // because GetOperationByInfoFromAlternatives uses First and throws when no
                    // alternative owns the operation.
                    if (AlternativeMorsDhlTasks.ToList().Select(a=> a.Item as IPFTaskItem).Any(q=> q.Childs.Any(p => p.ExchangeData == task)))
                    {
                        operation = GetOperationByInfoFromAlternatives(task);
                        if (operation == null || AlternativeMorsDhlTasks==null)
                            return null;
                        foreach(var amt in AlternativeMorsDhlTasks)
                        {
                            // Matches the found item rather than the operation, so the gantt child
                            // comes from the alternative task that owns it.
                            if(amt.Children.Any(w=> (w.Item as IPFTaskItem)==operation))
                            {
                                return amt.Children.FirstOrDefault(p => p.Item == operation);
                            }
                        }
                        
                    }
                }
                return this.MorDhlTask.Children.FirstOrDefault(p => p.Item == operation);
            }

            /// <summary>
            /// Item of the first alternative whose children carry the operation. First throws when
            /// none does, which is why GetOperatiponGantTaskByInfo checks ownership before calling.
            /// </summary>
            private IPFTaskItem GetOperationByInfoFromAlternatives(IOperationTask task)
            {
                if (AlternativeMorsDhlTasks == null)
                    return null;
                return AlternativeMorsDhlTasks.ToList().Select(a => a.Item as IPFTaskItem).First(a=> a.Childs.Any(b=> b.ExchangeData==task)).Childs.FirstOrDefault(p => p.ExchangeData == task);
            }
            /// <summary>
            /// Builds diagnostic text: a header with Position, a line with the entry's document
            /// number, entry operation TextInfo and resource code, then the path numbered from 1,
            /// such as "1- " followed by the first operation's TextInfo. The entry accessors may
            /// marshal to the dispatcher.
            /// </summary>
            public override string ToString()
            {
                StringBuilder stb = new StringBuilder();
                stb.AppendLine("-----" + Position + "-----");
                stb.AppendLine(string.Format("MOR {0} EntyOperaton={1} resource {2}", GetEntryPFTaskItem().ManufacturingOrderDocNumber, GetEntryOperationSchedulingItem().TextInfo, GetEntryPFTaskItem().ResourceCode));
                int i = 1;
                foreach (var op in this.PathToCalculate)
                {
                    stb.AppendLine(string.Format("{0}- {1}", i, op.TextInfo));
                    i++;
                }
                stb.AppendLine("--------------");
                return stb.ToString();
            }
            /// <summary>
            /// Parameterless delegate that lets the Item reads be passed to Dispatcher.Invoke.
            /// </summary>
            private delegate object ResultDelegate();
        }

        /// <summary>
        /// Planned placement for one resource child of an operation: the new Start and End, the
        /// interval booked in its calendar, and whether the child was frozen and kept at its
        /// current times.
        /// </summary>
        public class MovingInformation
        {
            public TimeInterval Interval { get; set; }

            /// <summary>
            /// Start widened by the child's queue time; Start 08:00 with a 15 min QueueDuration
            /// gives 07:45. Requires item to be set.
            /// </summary>
            public DateTime TotalStart { get { return Start - item.QueueDuration; } }

            /// <summary>
            /// End extended by the child's stock time; End 12:00 with a 30 min StockDuration gives
            /// 12:30.
            /// </summary>
            public DateTime TotalFinish { get { return End + item.StockDuration; } }

            /// <summary>
            /// True when the child could not update its start and its current Start and Finish were
            /// booked unchanged.
            /// </summary>
            public bool Freezed { get; set; }

            /// <summary>
            /// Gantt task of the child; RescheduleManufacturingOrderTwopointzero writes the new
            /// Start onto it.
            /// </summary>
            public DlhSoft.Windows.Data.Task Task { get; set; }

            public TaskItem item { get; set; }
            /// <summary>
            /// Owning operation of the move: the item's own exchange data when it is an operation,
            /// otherwise its parent's. GetOperationStartDate uses this to pick out the moves that
            /// belong to a given predecessor.
            /// </summary>
            public IOperationTask GetTaskInfo()
            {
                if (item == null)
                    return null;
                if (item.Type == TaskType.Operation)
                    return item.ExchangeData as IOperationTask;
                return item.Parent.ExchangeData as IOperationTask;
            }
            public DateTime OperationFinish { get; set; }

            public DateTime OperationStart { get; set; }

            public DateTime Start { get; set; }
            public DateTime End { get; set; }
            /// <summary>
            /// Recorded from the lag added to the search date; TryRescheduleOperationWithoutFreeze
            /// keeps it at zero.
            /// </summary>
            public TimeSpan Lag { get; set; }
        }


        public delegate void StartCalculatingDelegate(object sender, bool start);
        public delegate void CalculationProgressDelegate(object sender, int curreny, int max);

        /// <summary>
        /// Replaced at the start of every OrderTask run and read by GetOperationStartDate for
        /// predecessor lookups, so a second run started meanwhile would swap it under the first.
        /// </summary>
        private static SchedulingContainer schedulingContainer;

        /// <summary>
        /// Raised with true before the items are rescheduled and with false after the temporary
        /// availability has been removed.
        /// </summary>
        public static event StartCalculatingDelegate StartStop;
        /// <summary>
        /// Raised after each item with the zero-based index of the item just finished and the total
        /// count; with 4 items the last call passes 3 and 4.
        /// </summary>
        public static event CalculationProgressDelegate MoveNext;


        /// <summary>
        /// When set, each item's planned entry End becomes the earliest start for the next item's
        /// entry operation, so the entries follow the order of the dragged list.
        /// </summary>
        public static bool TryToForceOrder { get; set; }


        /// <summary>
        /// Collects sister operations that list this one as a predecessor, then recurses into each
        /// of them, giving all transitive successors among the siblings. Operations reached along
        /// two routes appear twice, and the predecessor links must not form a cycle or the
        /// recursion never ends.
        /// </summary>
        private static List<IPFTaskItem> ColllectSucessors(IPFTaskItem operatio)
        {
            var retval = new List<IPFTaskItem>();

            var sisters = operatio.SistersExcludedMe.Where(p=> p.Predecessors.Any(k => k.TaskItem == operatio));
            retval.AddRange(sisters);
            List<IPFTaskItem> temp = new List<IPFTaskItem>();
            foreach (var el in sisters)
            {
                temp.AddRange(ColllectSucessors(el));
            }
            retval.AddRange(temp);
            return retval;
        }

        /// <summary>
        /// Transitive predecessors: direct ones first, then everything reached from each of them.
        /// Duplicates remain when routes join.
        /// </summary>
        private static List<IPFTaskItem> ColllecPredacessors(IPFTaskItem operatio)
        {
            var retval = new List<IPFTaskItem>();

            var sisters = operatio.Predecessors.Select(p=>p.TaskItem as IPFTaskItem);
            retval.AddRange(sisters);
            List<IPFTaskItem> temp = new List<IPFTaskItem>();
            foreach (var el in sisters)
            {
                temp.AddRange(ColllecPredacessors(el));
            }
            retval.AddRange(temp);
            return retval;
        }

        /// <summary>
        /// Depth-first walk along Predecessors from 'from', copying the current chain into results
        /// whenever 'to' is reached. Each result starts at 'from' and ends at 'to'; for the chain
        /// A←B←D, GetBackwardPaths(A, D) returns [A, B, D]. An empty result means 'to' is not
        /// reachable.
        /// </summary>
        public static List<List<IPFTaskItem>> GetBackwardPaths(IPFTaskItem from, IPFTaskItem to)
        {
            List<List<IPFTaskItem>> results = new List<List<IPFTaskItem>>();
            List<IPFTaskItem> visited = new List<IPFTaskItem>();

            GetBackwartPathRetriver(from, to, visited, results);
            return results;
        }
        /// <summary>
        /// Here 'from' is the target that GetBackwardPaths received as 'to'. A node without
        /// predecessors ends its branch with no result. The current node is added before the
        /// recursion and removed after it, so the next branch starts from the same prefix.
        /// </summary>
        private static void GetBackwartPathRetriver(IPFTaskItem current, IPFTaskItem from, List<IPFTaskItem> list, List<List<IPFTaskItem>> results)
        {
            if (current == from)
            {
                list.Add(current);
                results.Add(new List<IPFTaskItem>(list));
                return;
            }
            else if (!current.Predecessors.Any())
            {
                return;
            }
            list.Add(current);
            foreach (var predecessor in current.Predecessors)
            {
                GetBackwartPathRetriver(predecessor.TaskItem as IPFTaskItem, from, list, results);
            }
            list.Remove(current);
            
        }

        /// <summary>
        /// True when every transitive successor of the item's parent operation can have its start
        /// updated; with no successors, All yields true.
        /// </summary>
        public static bool CanMoveForward(IPFTaskItem itemtoMove, DateTime dateToMOve)
        {

            if (ColllectSucessors(itemtoMove.Parent as TaskItem).All(p=> p.CanMove(ProcessForceDragRole.UpdateStart)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when every transitive predecessor of the item's parent operation can have its start
        /// updated; with no predecessors, All yields true.
        /// </summary>
        public static bool CanMoveBackward(IPFTaskItem itemtoMove, DateTime dateToMOve)
        {
            if (ColllecPredacessors(itemtoMove.Parent as TaskItem).All(p => p.CanMove(ProcessForceDragRole.UpdateStart)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Follows Parent links to the root; PrepareCalcilationItems uses it to find the
        /// manufacturing-order gantt task above an entry.
        /// </summary>
        private static Task GetFirstTask(Task task)
        {
            if (task.Parent == null)
                return task;
            return GetFirstTask(task.Parent);

        }

        /// <summary>
        /// Plans new times for the operation's non-historical machine and subcontractor children
        /// from 'date'. A movable child gets the first free interval of its effort in its resource
        /// calendar, or in the combined calendar of its related tools when tool management applies.
        /// A child that cannot move keeps its current Start and Finish and is flagged Freezed. In
        /// both cases the interval becomes a temporary assignment, so later children and later
        /// operations on that calendar cannot take it.
        /// </summary>
        private static List<MovingInformation> TryRescheduleOperationWithoutFreeze(DateTime date,
            Task operation, OverloadManager resoruceManager)
        {
            var operationTaskItem = operation.Item as TaskItem;
            TimeSpan lag = TimeSpan.Zero;
            var retList = new List<MovingInformation>();
            foreach (TaskItem task in operationTaskItem.Childs.Where(p => !p.HistoricalData &&
                                (p.ResourceType == Tasks.ExchangeData.ResourceType.Machine ||
                                 p.ResourceType == Tasks.ExchangeData.ResourceType.Subcontractor)))
            {
                OverloadCallendar callendar;
                // Tool-managed children must fit every related tool at once, so the calendar comes
                // from all their resource codes together.
                if (task.ToolManagmentAffected)
                {
                    var toolsCallendars =
                        resoruceManager.GetOverloadCallendar(task.RelatedTools.Select(p => p.ResourceCode).ToArray());
                    callendar = toolsCallendars;
                }
                else
                {
                    callendar = resoruceManager.GetOverloadCallendar(task.ResourceCode);
                }

                if (task.CanMove(ProcessForceDragRole.UpdateStart))
                {
                    TimeSpan effort = task.Effort;
                    // The search begins after the queue time, so date 08:00 with a 30 min
                    // QueueDuration searches from 08:30 for a gap as long as the effort.
                    TimeInterval freeTime = callendar.GetFreeIntervalFromDate(date + lag + task.QueueDuration, effort,
                        task.CurrentSchedule);
                    var movingInformation = new MovingInformation()
                    {
                        Start = freeTime.Start,
                        End = freeTime.Finish,
                        item = task,
                        Task = operation.Children.First(p => p.Item == task),
                        Lag = lag,
                        Interval = freeTime
                    };
                    // Booking right away keeps the next child sharing this calendar from landing
                    // in the same gap.
                    callendar.AddTemporaryAssignment(freeTime);
                    retList.Add(movingInformation);
                }
                else
                {
                    TimeInterval operationbreakInterval = new TimeInterval(task.Start, task.Finish);
                    var movingInformation = new MovingInformation()
                    {
                        Start = operationbreakInterval.Start,
                        End = operationbreakInterval.Finish,
                        item = task,
                        Task = operation.Children.First(p => p.Item == task),
                        Lag = lag,
                        Freezed = true,
                        Interval = operationbreakInterval
                    };
                    // Frozen times are booked too, so movable work planned afterwards flows around
                    // them.
                    callendar.AddTemporaryAssignment(operationbreakInterval);
                    retList.Add(movingInformation);
                }
            }
            // No move can only arise with machine children when every child is historical. A
            // zero-length placeholder at 'date' for the first child then still gives callers an
            // End for this operation, and nothing is booked for it.
            if (!retList.Any())
            {
                if (operationTaskItem.Childs != null && operationTaskItem.Childs.Count > 0 && operationTaskItem.Childs.All(p => p.ResourceType == Tasks.ExchangeData.ResourceType.Machine))
                {
                    var task = operationTaskItem.Childs.First() as TaskItem;
                    var movingInformation = new MovingInformation()
                    {
                        Start = date,
                        End = date,
                        item = task,
                        Task = operation.Children.First(p => p.Item == task),
                        Lag = lag,
                        Interval = new TimeInterval(date, date)
                    };
                    retList.Add(movingInformation);
                }
            }

            return retList;
        }

        /// <summary>
        /// Derives the start of a path operation from its predecessors. An operation that cannot
        /// move, or that has any child unable to update its start, keeps its current Start. One
        /// with no predecessors in schedulingContainer starts at defaultDate. Otherwise each
        /// predecessor contributes a time, and RelationType decides how these combine: EndStart
        /// takes the latest overlap-adjusted start, StartStart takes the earliest contribution, and
        /// any other type takes the latest.
        /// </summary>
        private static DateTime GetOperationStartDate(PathCalculationItem path, IOperationTask currentOperation,DateTime defaultDate,List<MovingInformation> movingList, TaskItem currentOperationTask)
        {
            PathRetriver pathRetriver = new PathRetriver();
            var finishTimes = new List<DateTime>();
            if (currentOperation.CanMove() == false || currentOperationTask.Childs.Any(x => !(x as TaskItem).CanMove(ProcessForceDragRole.UpdateStart)))
            {
                return currentOperation.Start;
            }
            else if(pathRetriver.GetPredacessorsForTasks(currentOperation,schedulingContainer)==null || !pathRetriver.GetPredacessorsForTasks(currentOperation, schedulingContainer).Any())
            {
                return defaultDate;
            }
            else
            {
                // EndStart uses the overlap-adjusted start from each predecessor and takes the
                // latest of them. Once some moves exist, the calculation is given the moves
                // already calculated for that predecessor.
                if (currentOperation.RelationType == RelationType.EndStart)
                {
                    foreach (var predacessor in pathRetriver.GetPredacessorsForTasks(currentOperation,schedulingContainer))
                    {
                        // Moves already planned for this predecessor's children on the current
                        // path.
                        var predMove = movingList.Where(p => p.GetTaskInfo() == predacessor).ToList();
                        var predecessorOperationTaskGant =
                            path.GetOperatiponGantTaskByInfo(predacessor, path.AlternativeMorsDhlTasks)
                                .Item as TaskItem;
                        var operationGant =
                            path.GetOperatiponGantTaskByInfo(predacessor, path.AlternativeMorsDhlTasks)
                                .Item as TaskItem;
                        if (movingList == null || !movingList.Any())
                        {
                            finishTimes.Add( OverlappingManager.GetOverlapedStartTime(predecessorOperationTaskGant,
                                operationGant.OverlayValue));
                        }
                        else
                        {
                            finishTimes.Add(OverlappingManager.GetOverlapedStartTime(predecessorOperationTaskGant,
                                operationGant.OverlayValue, predMove));
                        }
                        
                    }
                    return finishTimes.Max();
                }
                else
                {
                    foreach (var predacessor in pathRetriver.GetPredacessorsForTasks(currentOperation, schedulingContainer))
                    {
                        // Each planned child of this predecessor counts with its stock time; End
                        // 14:00 with a 20 min StockDuration counts as 14:20.
                        List<DateTime> predEnds = movingList.Where(p => p.GetTaskInfo() == predacessor).Select(p=> p.End+p.item.StockDuration).ToList();
                        // Before anything is planned, the predecessor's current gantt Finish is
                        // used. Once planning has begun, a predecessor with no planned moves
                        // contributes defaultDate, the running date, instead of its old finish.
                        if (movingList == null || !movingList.Any())
                        {
                            var predecessorOperationTaskGant =
                                path.GetOperatiponGantTaskByInfo(predacessor, path.AlternativeMorsDhlTasks);
                            finishTimes.Add(predecessorOperationTaskGant.Finish);
                        }
                        else if (predEnds.Any())
                        {
                            var result = predEnds.Max();
                            finishTimes.Add(result);
                        }
                        else
                        {
                            finishTimes.Add(defaultDate);
                        }
                    }
                    // Predecessor times of 10:00 and 11:00 give 10:00 here and 11:00 for any other
                    // relation type.
                    if (currentOperation.RelationType == RelationType.StartStart)
                    {
                        return finishTimes.Min();
                    }
                    else
                    {
                        return finishTimes.Max();
                    }
                }
            }
        }

        /// <summary>
        /// Plans a whole path and returns its moves, or an empty list when the plan would run into
        /// a frozen operation. Frozen operations are those of the entry operation's manufacturing
        /// order that cannot move or that have a child unable to update its start. When any exist,
        /// only the stretch of the path around the entry operation, bounded by frozen operations on
        /// each side, is planned.
        /// </summary>
        private static List<MovingInformation> RescheduleWithFreeze(DateTime date, PathCalculationItem item, ref OverloadManager manager,
           DateTime taskFromOrderMinDate)
        {
            #region Freezed Break Overlap Check
            bool willBeOverlaped = false;
            var freezedEntry = item.GetEntryOperationSchedulingItem();
            var pathBeforeFreeze = new List<IOperationTask>();

            var freezedTasks =
                (item.GetEntryOperationSchedulingItem().Parent as IManufacturingOrderTask).Operations
                    .Where(p => !p.CanMove() || (item.GetOperatiponGantTaskByInfo(p, item.AlternativeMorsDhlTasks).Item as TaskItem).Childs.Any(x => !(x as TaskItem).CanMove(ProcessForceDragRole.UpdateStart))).ToList();
            if (freezedTasks != null && freezedTasks.Any() && freezedEntry!=null)
            {
                // For the path [A, F, B, E, C, D] with entry E and frozen F, the result is [B, E,
                // C, D]. The backward scan from E stops at F, the collected part is reversed to
                // restore path order, then E and the operations after it up to the next frozen one
                // are appended.
                var entryPos = item.PathToCalculate.IndexOf(freezedEntry);
                for (int i = entryPos - 1; i >= 0; i--)
                {
                    if (freezedTasks.Contains(item.PathToCalculate[i]))
                        break;
                    pathBeforeFreeze.Add(item.PathToCalculate[i]);
                }
                pathBeforeFreeze.Reverse();
                pathBeforeFreeze.Add(freezedEntry);
                for (int i = entryPos + 1; i < item.PathToCalculate.Count; i++)
                {
                    if (freezedTasks.Contains(item.PathToCalculate[i]))
                        break;
                    pathBeforeFreeze.Add(item.PathToCalculate[i]);
                }
            }
            else
            {
                // Without frozen operations this is the same list instance as PathToCalculate, not
                // a copy.
                pathBeforeFreeze = item.PathToCalculate;
            }
            #endregion
            var movingList = new List<MovingInformation>();
            foreach (var currentCalculations in pathBeforeFreeze)
            {
                // The date carries forward: each operation's start is derived from the previous
                // result and from the moves planned so far.
                date = GetOperationStartDate( item, currentCalculations, date, movingList, item.GetOperatiponGantTaskByInfo(currentCalculations, item.AlternativeMorsDhlTasks).Item as TaskItem);
                // Only the entry operation is held to taskFromOrderMinDate, which OrderTask
                // advances when TryToForceOrder is set.
                if (currentCalculations == item.GetEntryOperationSchedulingItem())
                { 
                    if (date < taskFromOrderMinDate)
                        date = taskFromOrderMinDate;
                }


                // The children are booked in the calendars at this point, so the next operation on
                // the path searches around them.
                var operationMove = TryRescheduleOperationWithoutFreeze(date,
                    item.GetOperatiponGantTaskByInfo(currentCalculations,item.AlternativeMorsDhlTasks), manager);
                if (freezedTasks.Any(p => p.Predacessors.Contains(currentCalculations))) //Any operation that will be calculated after freezed takes oucome of predecessor
                {
                    // The comparison point is the latest End plus StockDuration of the moved
                    // children. For example, End 12:00 with a 30 min stock gives 12:30. A frozen
                    // successor allowed to start at 12:15 then marks the path as overlapped.
                    var scheduledOperationFinish = operationMove.Max(p=> p.End + p.item.StockDuration);
                    var freezedFinishes = new List<DateTime>();
                    // Each frozen successor's allowed start is computed against the moves planned
                    // before this operation, because operationMove is appended to movingList only
                    // afterwards.
                    foreach (var notProcessedOperation in
                        freezedTasks.Where(p => p.Predacessors.Contains(currentCalculations)))
                    {
                        freezedFinishes.Add(GetOperationStartDate(item, notProcessedOperation, date, movingList,item.GetOperatiponGantTaskByInfo(notProcessedOperation, item.AlternativeMorsDhlTasks).Item as TaskItem));
                    }

                    // A single frozen successor allowed to start before this finish is enough to
                    // reject the whole path.
                    if (freezedFinishes.Any(p => p < scheduledOperationFinish))
                    {
                        willBeOverlaped = true;
                        break;
                    }
                }
                movingList.AddRange(operationMove);
            }
            // A rejected path returns no moves, so nothing on it is written back.
            return willBeOverlaped==false? movingList:new List<MovingInformation>();
        }

        /// <summary>
        /// Creates a PathCalculationItem for each entry whose item can update its start and skips
        /// the rest. The path comes from PathRetriver.GetPathToCalculate for the root manufacturing
        /// order and the entry operation. The manufacturing-order items in Tasks whose DocEntry
        /// matches a parent of any path operation become the alternatives, converted to gantt tasks
        /// by taskManager.GetTask.
        /// </summary>
        private static List<PathCalculationItem> PrepareCalcilationItems(List<DlhSoft.Windows.Data.Task> orderedArray,SchedulingContainer schedulingContainer, TSObservableCollection<IPFTaskItem> Tasks, TaskManager taskManager)
        {
            List<PathCalculationItem> parametersList = new List<PathCalculationItem>();
            int position = 0;
            PathRetriver pathRetriver = new PathRetriver();
          
            foreach (var entry in orderedArray)
            {
                if ((entry.Item as TaskItem).CanMove(ProcessForceDragRole.UpdateStart))
                {
                    var parameters = new PathCalculationItem();
                    parameters.EntryTask = entry;
                    var first = GetFirstTask(entry);
                    parameters.MorDhlTask = first;
                    bool reosurcesFreeze = false;
                    parameters.PathToCalculate = pathRetriver.GetPathToCalculate(parameters.GeSchedulingMORItem(), parameters.GetEntryOperationSchedulingItem(), false, schedulingContainer, out reosurcesFreeze);
                    var docEntriesForAlternatives =
                        parameters.PathToCalculate.Select(a => ((a.Parent as IManufacturingOrderTask)).DocEntry).Distinct().ToList();
                    parameters.AlternativeMorsDhlTasks = new List<DlhSoft.Windows.Data.Task>();
                    parameters.AlternativeMorsDhlTasks =
                        Tasks.Where(
                            x =>
                                x.Type == TaskType.ManufacturingOrder &&
                                docEntriesForAlternatives.Any(y => y == x.ManufacturingOrderDocEntry)).Select(z=> taskManager.GetTask(z)).ToList();
                    parameters.Position = position;
                    parametersList.Add(parameters);
                    position++;
                }
            }
            return parametersList;
        }
        

       

        private static List<Task> GetAllPredecessorMors(Task parentTask)
        {
            List<Task> retList = new List<Task>();
            foreach (var p in parentTask.Predecessors)
            {
                var t = parentTask.Predecessors[0].Task;
                retList.Add(t);
                retList.AddRange(GetAllPredecessorMors(t));
            }
            return retList;
        }

        /// <summary>
        /// Returns every item reachable through Predecessors, deeper ones before direct ones, and
        /// Distinct keeps the first occurrence of each. For A←B←C, calling with A returns [C, B].
        /// </summary>
        private static List<IPFTaskItem> GetAllPFTaskForAlternativeMors(IPFTaskItem morDhlTask)
        {

            List<IPFTaskItem> retList = new List<IPFTaskItem>();
            foreach(IPFTaskItem p in morDhlTask.Predecessors.Select(a=>a.TaskItem))
            {
                retList.AddRange(GetAllPFTaskForAlternativeMors(p));
            }
            retList.AddRange(morDhlTask.Predecessors.Select(a => a.TaskItem as IPFTaskItem).ToList());
            return retList.Distinct().ToList();
        }
        /// <summary>
        /// Follows parent-to-child Relation links from currentDocEntry and returns the operations
        /// of each child order found in relationMorList, each child's operations followed by those
        /// of its own children. With relations 1→2 and 2→3 and currentDocEntry 1, the result is
        /// order 2's operations, then order 3's; the starting order's own operations are not
        /// included.
        /// </summary>
        private static List<IOperationTask> GetAllOperationsTaskFromListOfMorTasks(int currentDocEntry, List<IManufacturingOrderTask> relationMorList, List<Relation> advancedMorRelations)
        {
            List<IOperationTask> retList = new List<IOperationTask>();
            var childRelationDocEntries = advancedMorRelations.Where(a => a.parent == currentDocEntry).Select(b => b.child).ToList();
            if (childRelationDocEntries.Count > 0)
            {
                foreach (var childMor in relationMorList.Where(a => childRelationDocEntries.Any(b => b == a.DocEntry)).ToList())
                {
                    if (childMor.Operations.Count > 0)
                    {
                        retList.AddRange(childMor.Operations.Select(a => a).ToList());
                    }
                    retList.AddRange(GetAllOperationsTaskFromListOfMorTasks(childMor.DocEntry, relationMorList, advancedMorRelations));
                }
            }
            return retList;
        }

        /// <summary>
        /// Replaces each item's path with a joint calculation across items that share manufacturing
        /// orders. Items are grouped, each group's alternative lists are merged, and
        /// PathRetriver.Calculation runs once per group over all entry operations and all orders of
        /// that group. Each result overwrites the path and ContainsFreeze of the first item whose
        /// entry operation it names.
        /// </summary>
        private static void NormalizeCalculationPath(ref List<PathCalculationItem> pathlist)
        {

            PathRetriver retriver = new PathRetriver();
            var groupedPathList = GroupPathCalculationItems(ref pathlist);
            CopyAlternativeMorsBetweenPathItemsInGroup(groupedPathList);
            
            foreach (var group in groupedPathList)
            {
                var allMorTasks = group.SelectMany(a => a.AlternativeMorsDhlTasks.Select(b => (b.Item as IPFTaskItem).ExchangeData as IManufacturingOrderTask).ToList()).Distinct().ToList();
                
                var allOperationTasks = group.Select(p => p.GetEntryOperationSchedulingItem()).ToList();
                var pathsForManagger = retriver.Calculation(allOperationTasks, allMorTasks);
                foreach (var result in pathsForManagger)
                {

                    var allPathItemsWithEntryMorTask = group.FirstOrDefault(p=> p.GetEntryOperationSchedulingItem() == result.OperatioToCalculate.Data);
                    // Cleared in place, so any list that shares this instance sees the new path
                    // too.
                    allPathItemsWithEntryMorTask.PathToCalculate.Clear();
                    allPathItemsWithEntryMorTask.ContainsFreeze = result.HasLocked;
                    foreach (var calc in result.CalculationResults)
                    {
                        allPathItemsWithEntryMorTask.PathToCalculate.Add((calc.Entity.BaseData as IOperationTask));
                    }
                }
            }
        }
        /// <summary>
        /// Gives every item in a group the union of the group's alternative lists. Distinct keeps
        /// first occurrences, so each item's own tasks stay ahead of the added ones.
        /// </summary>
        private static void CopyAlternativeMorsBetweenPathItemsInGroup(List<List<PathCalculationItem>> groupedPathList)
        {
            foreach (var group in groupedPathList)
            {
                var pathCalculationItem = group.ToList();
                var listOfMors = pathCalculationItem.SelectMany(x=> x.AlternativeMorsDhlTasks.Select(q=> q) ).ToList();
                foreach (var item in pathCalculationItem)
                {
                    item.AlternativeMorsDhlTasks.AddRange(listOfMors);
                    item.AlternativeMorsDhlTasks = item.AlternativeMorsDhlTasks.Distinct().ToList();
                }
               
            }
        }

        /// <summary>
        /// Groups items that share alternative gantt tasks. For each alternative task, the items
        /// containing it join the first existing group that already holds any of them, or start a
        /// new group; duplicates are removed at the end. Item 1 with {M1}, item 2 with {M1, M2} and
        /// item 3 with {M2} end up in one group [1, 2, 3]. An item with no alternative tasks joins
        /// no group and keeps the path from PrepareCalcilationItems.
        /// </summary>
        private static List<List<PathCalculationItem>> GroupPathCalculationItems(ref List<PathCalculationItem> pathlist)
        {
            var retList = new List<List<PathCalculationItem>>();
            foreach (var mor in pathlist.SelectMany(x => x.AlternativeMorsDhlTasks.Select(q => q)).ToList())
            {
                var allPathItemsThatContains =
                    pathlist.Where(x => x.AlternativeMorsDhlTasks.Contains(mor))
                        .ToList();
                if (retList.Any(x => x.Intersect(allPathItemsThatContains).Count() > 0))
                {
                    retList.First(x => x.Intersect(allPathItemsThatContains).Count() > 0)
                        .AddRange(allPathItemsThatContains);
                }
                else
                {
                    retList.Add(allPathItemsThatContains);
                }
            }
            for (int i = retList.Count - 1; i >= 0; i--)
            {
                retList[i] = retList[i].Distinct().ToList();
            }
            return retList;
        }

      

        private static void PrintReschedulungParameters(List<PathCalculationItem> parameters)
        {
            foreach (var param in parameters)
            {
            }
        }

        /// <summary>
        /// For each item, finds an operation item on its path: under the root manufacturing order,
        /// or else under the last alternative that owns one. For every operation PathRetriver
        /// relates to it, each resource child's gantt item is added to ExcludedPFTasks of its
        /// resource calendar. A child is excluded at most once across all items, tracked by GUID,
        /// and RescheduleManufacturingOrderTwopointzero removes each exclusion when it places that
        /// task.
        /// </summary>
        private static void PrepareOverloadCallendar(List<PathCalculationItem> reschedulingParameters,SchedulingContainer schedulingContainer, TSObservableCollection<IPFTaskItem> Tasks, ref OverloadManager manager)
        {
            PathRetriver pathRetriver = new PathRetriver();
            var processedMois = new HashSet<string>();

            foreach (var entry in reschedulingParameters)
            {
                IPFTaskItem currentProcessedMorTask = null;
                IPFTaskItem tempcurrentProcessedMorTask = entry.GetMorPFTaskItem();
                if (tempcurrentProcessedMorTask != null)
                    currentProcessedMorTask = tempcurrentProcessedMorTask.Childs.FirstOrDefault
                        (a => entry.PathToCalculate.Contains(a.ExchangeData));
                if (currentProcessedMorTask == null)
                {
                   foreach (var item in entry.AlternativeMorsDhlTasks.ToList().Select(a => a.Item as IPFTaskItem).ToList())
                   {
                       if (item.Childs.Any(b => entry.PathToCalculate.Contains(b.ExchangeData)))
                       {
                           currentProcessedMorTask = item.Childs.First(a => entry.PathToCalculate.Contains(a.ExchangeData));
                       }
                   }
                }
                if (currentProcessedMorTask == null)
                {
                    // The run stops with an exception when no path operation can be found in the
                    // root or in any alternative order.
                    throw new Exception("Huston we have a problem here ");
                }

                
                foreach (var currentProcessedOperation in
                    pathRetriver.GetAllRelatedTaskItems(currentProcessedMorTask.ExchangeData as IBaseTask,
                        schedulingContainer).Select(a => a.BaseData as IOperationTask).ToList())
                {
                    foreach (var task in currentProcessedOperation.Childs)
                    {
                        var morRscTask = task as ManufacturingOrderResources;
                        // Resources without a GUID get one here, because the exclusion is matched
                        // and deduplicated by GUID.
                        if (string.IsNullOrEmpty(morRscTask.GUID))
                        {
                            morRscTask.GUID = Guid.NewGuid().ToString();
                        }
                        var resourceCode = task.ResourceCode;
                        var overlCallendar = manager.GetOverloadCallendar(resourceCode);
                        // Finds the gantt-side resource item that wraps this scheduling resource
                        // by GUID; First throws when none does.
                        IPFTaskItem pftas = Tasks.First(a =>
                                a.Type == TaskType.Resource &&
                                a.ExchangeData is ManufacturingOrderResources &&
                                ((a.ExchangeData as ManufacturingOrderResources)).GUID ==
                                (task as ManufacturingOrderResources).GUID);
                        if (!processedMois.Any(p => p == morRscTask.GUID))
                        {
                            processedMois.Add(morRscTask.GUID);
                            overlCallendar.ExcludedPFTasks.Add(pftas as TaskItem);
                        }
                    }

                    
                }
            }
        }

        /// <summary>
        /// Depth-first search through predecessor items for a child carrying the given operation.
        /// Each predecessor's children are checked before descending into that predecessor, and the
        /// first match or null is returned.
        /// </summary>
        private static IPFTaskItem GetOperationRecursivelyFromPredecessor(IPFTaskItem mor, IOperationTask item)
        {

            foreach (var predacessorTask in mor.Predecessors.Select(a=> a.TaskItem as IPFTaskItem).ToList())
            {
                if (predacessorTask.Childs.Any(p => p.ExchangeData == item))
                {
                    return predacessorTask.Childs.FirstOrDefault(p => p.ExchangeData == item);
                }
                else
                {
                    var operationFromChildren = GetOperationRecursivelyFromPredecessor(predacessorTask, item);
                    if (operationFromChildren != null)
                    {
                        return operationFromChildren;
                    }
                }
            }
            return null;
        }

      
        /// <summary>
        /// Entry point of a run, processing items in the order of orderedArray. Building the paths
        /// needs the fresh container, the exclusions need the normalized paths, and each item is
        /// rescheduled after the items before it have booked their calendars, so later items plan
        /// around them. RemoveTemporaryAvailability is called only after every item has been
        /// planned.
        /// </summary>
        internal static void OrderTask(List<Task> orderedArray, DateTime date, OverloadManager resourceOverloadManager, TSObservableCollection<IPFTaskItem> Tasks, TaskManager taskManager)
        {

            // Each run gets a fresh container whose settings take relations into account, so
            // predecessor lookups follow relations.
            schedulingContainer = new SchedulingContainer(true);
            schedulingContainer.Settings.TakeIntoAccountRelations = true;
            var parameters = PrepareCalcilationItems(orderedArray, schedulingContainer, Tasks, taskManager);
            NormalizeCalculationPath(ref parameters);
            PrepareOverloadCallendar(parameters, schedulingContainer, Tasks,ref resourceOverloadManager);
            // Starts as the drop date; with TryToForceOrder it becomes the previous item's entry
            // End.
            var taskFromOrderMinDate = date;
            if (StartStop != null)
                StartStop(null, true);
            int i = 0; ;
            int max = parameters.Count;
            List<TaskItem> processedMoving = new List<TaskItem>();
                foreach (var item in parameters)
                {
                    var minDate = RescheduleManufacturingOrderTwopointzero(date, item, ref resourceOverloadManager, taskFromOrderMinDate, processedMoving);
                    if (TryToForceOrder)
                        taskFromOrderMinDate = minDate;
                    if (MoveNext != null)
                        MoveNext(null, i, max);
                    i++;
                }


            foreach (var item in parameters)
            {
                resourceOverloadManager.RemoveTemporaryAvailability();
            }
            if (StartStop != null)
                StartStop(null, false);
        }
        /// <summary>
        /// Plans the item's path, applies every move on the root task's dispatcher thread, and
        /// returns the entry's planned End, or 'date' when the entry is not among the moves, as
        /// when the path was rejected. When the most recently placed task on the same resource
        /// finishes after a move's planned start, the move starts at that finish instead; a planned
        /// 09:00 behind a task ending at 09:40 becomes 09:40.
        /// </summary>
        private static DateTime RescheduleManufacturingOrderTwopointzero(DateTime date, PathCalculationItem item,ref OverloadManager manager, DateTime taskFromOrderMinDate,List<TaskItem> processedMoving)
        {
            DateTime latestFinish = date;
            var movingList = new List<MovingInformation>();

            movingList = RescheduleWithFreeze(date, item, ref manager, taskFromOrderMinDate);
            // Copied into a local because a ref parameter cannot be used inside the lambda.
            OverloadManager overloadManager = manager;
            item.MorDhlTask.Dispatcher.Invoke(new Action(() =>
            {
                foreach (var move in movingList)
                {
                    var start = move.Start;
                    var movingTask = move.Task.Item as TaskItem;
                    var ptasks = processedMoving.LastOrDefault(p => p.ResourceCode == movingTask.ResourceCode && p.Finish > move.Start);
                    if(ptasks!=null)
                    {
                        start = ptasks.Finish;
                    }

                    if (start != move.Task.Start)
                        move.Task.Start = start;
                    // Related tools follow the same start, except the moved item itself.
                    if (move.item.ToolManagmentAffected)
                    {
                        foreach (var t in move.item.RelatedTools)
                        {
                            if (t != move.item)
                            {
                                t.Start = start;
                            }
                        }
                    }
                    // The placed task is no longer excluded from its resource calendar, and it is
                    // recorded so later moves on that resource start after it.
                    overloadManager.GetOverloadCallendar((move.Task.Item as TaskItem).ResourceCode).ExcludedPFTasks.Remove(move.Task.Item as TaskItem);
                    processedMoving.Add(move.Task.Item as TaskItem);
                }
                
            }), null);
            manager.Remove(item);
            // The returned End is the planned value from the calendar search, without any shift
            // applied while placing the move.
            var mentryTask = movingList.FirstOrDefault(p => p.item == item.GetEntryPFTaskItem());
            if (mentryTask != null)
            {
                latestFinish = mentryTask.End;
            }
            return latestFinish;
        }


    }
}
