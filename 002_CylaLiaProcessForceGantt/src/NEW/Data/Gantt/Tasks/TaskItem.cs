/*
 * Models one node of a three-level scheduling tree whose role is set by Type: a MOR or
 * MaintenanceOrder root, Operation tasks under it, and Resource tasks under each operation, each
 * carrying its queue, setup, run and stock times. The class listens to its own PropertyChanged
 * event. Through that handler, writes to Start, Effort, SetupEffort, quantity or rate fields
 * recompute the phase times, forward start and finish to children, mark parents Changed and
 * refresh dynamic fields on background tasks. GetMax and GetFrezedTaskRight walk successor
 * operations to find frozen resources and work out how late a task may start. ChangeAllocation,
 * AddNewAllocation and normalization rewrite a resource's ExchangeData and durations, keeping
 * tool-managed groups in step through a shared Schedule. The WPF commands built in the constructor
 * mostly act through the static resource-planning model on GantModel.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Tools;
using CylaLia.Models.Enumerations;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.API.Tools.Engine;
using CylaLia.ProcessForce.API.Tools.GanttAPI;
using CylaLia.ProcessForce.API.Tools.MRP;
using CylaLia.ProcessForce.API.Tools.MRP.Obj;
using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;
using CylaLia.ProcessForce.Gantt.NEW.Controls;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Converters;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Advanced.AlternateResources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Advanced.DevideResources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Alerts;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.UI;
using CylaLia.ProcessForce.Gantt.UI.Base;
using CylaLia.ProcessForce.Gantt.UI.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Scheduling.Task;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Controls.Primitives;
using DlhSoft.Windows.Data;
using LiveCharts;
using LiveCharts.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    /// <summary>
    /// Many read-only properties climb Parent until they reach the root, so Parent must be set on
    /// every non-root task before they are read. Sisters holds the other children of the same
    /// parent, and Childs holds this task's own children.
    /// </summary>
    public class TaskItem : SimpleNodeItem, IPFTaskItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Given by CalculateOperationLagNew to predecessors that do not govern the successor's
        /// start, in place of FinishStart or StartStart.
        /// </summary>
        private const DependencyType UnboundDependencyType = (DependencyType)4;

        /// <summary>
        /// Backing field for CanEditSetupEffort. CanMove rewrites it on every call, so it always
        /// reflects the result of the last movability check.
        /// </summary>
        private bool _canEditSetupEffort;

        public bool IsMachine { get; set; }

        /// <summary>
        /// Its CanExecute is CanNormalizeTask and its Execute is ExecNormalizeTask. Both accept a
        /// GantModel, a ResourcePlanningModel or any other parameter; the last case falls back to
        /// the static planning model.
        /// </summary>
        public BaseCommand NormalizeTask { get; set; }

        /// <summary>
        /// These commands select rows in the resource planner grid: from the first row down to this
        /// task, or from this task down to the last row.
        /// </summary>
        public BaseCommand SelectAllUp { get; set; }
        public BaseCommand SelectAllDown { get; set; }

        /// <summary>
        /// Normalization is refused for tasks being scheduled, already normalized or queued for it,
        /// closed or partially completed. Every other status allows it.
        /// </summary>
        private bool IsValidStateForNormalization(TaskStatus stat)
        {
            switch (stat)
            {
                case TaskStatus.Scheduling:
                case TaskStatus.Normalized:
                case TaskStatus.ReadyToNormalize:
                case TaskStatus.Closed:
                case TaskStatus.PartialyCompleted:
                    return false;

                default:
                    return true;
            }
        }

        /// <summary>
        /// A GantModel is returned as is and a ResourcePlanningModel yields its Model. Any other
        /// parameter, null included, falls back to the static planning model's Model, or to null
        /// when that model is not set.
        /// </summary>
        private Model.GantModel GetModelFromParam(object param)
        {
            if (param is Model.GantModel)
            {
                return param as Model.GantModel;
            }
            else if (param is ResourcePlanningModel)
            {
                return (param as ResourcePlanningModel).Model;
            }
            else if (Model.GantModel.staticRscPlanningModel != null)
            {
                return Model.GantModel.staticRscPlanningModel.Model;
            }
            return null;
        }

        /// <summary>
        /// Allowed only when no normalization record exists yet for this order entry and line, the
        /// basic checks in CheckIfWeCanNormalizeTask pass, and the original start falls inside the
        /// normalization window. Any exception, such as ExchangeData not being
        /// ManufacturingOrderResources, gives false.
        /// </summary>
        private bool CanNormalizeTask(object param)
        {
            try
            {
                var model = GetModelFromParam(param);
                if (model == null)
                {
                    return false;
                }
                // Stops a second record for the same base entry and line number while one is
                // already pending in the model's NormalizationData.
                if (model.NormalizationData.Any(p => p.BaseEntry == this.ManufacturingOrderDocEntry && (ExchangeData as ManufacturingOrderResources).LineNum == p.BaseLine))
                {
                    return false;
                }
                var basicState = CheckIfWeCanNormalizeTask();
                if (!basicState)
                {
                    return basicState;
                }

                var op = (ExchangeData as ManufacturingOrderResources);
                // GetMin always returns DateTime.MinValue, so the window has no left edge. Only
                // the right edge, which GetMax computes with the current item's own freeze
                // ignored, restricts the original start.
                var bounadariesForNormalization = GetNormalizeMinMax();
                // Example: if GetMax gives 10:00, an original start of 09:00 lies in [MinValue,
                // 10:00] and is allowed, while 11:00 is refused.
                return bounadariesForNormalization.Start <= op.OriginalStartDateTime && bounadariesForNormalization.Finish >= op.OriginalStartDateTime;
            }
            catch
            {
                return false;
            }
        }

        private TimeInterval GetNormalizeMinMax()
        {
            return new TimeInterval(GetMin(this, true), GetMax(this, true));
        }

        /// <summary>
        /// Rejects an unset original start (MinValue or MaxValue), historical data, and frozen or
        /// order-locked tasks. After that the status decides. Exceptions are logged to the event
        /// log and treated as false.
        /// </summary>
        private bool CheckIfWeCanNormalizeTask()
        {
            try
            {
                var opData = (ExchangeData as ManufacturingOrderResources);

                if (opData.OriginalStartDateTime == DateTime.MinValue || opData.OriginalStartDateTime == DateTime.MaxValue)
                {
                    return false;
                }
                if (HistoricalData)
                {
                    return false;
                }
                if (Freeze || LockWholeMO)
                {
                    return false;
                }
                // Without a tool group the task's own status counts. In a group, the status of the
                // first Machine member decides for every member, tools included.
                if (RelatedTools == null)
                {
                    var stat = (this.ExchangeData as ManufacturingOrderResources).Status;
                    return IsValidStateForNormalization(stat);
                }

                var firstMachine = RelatedTools.FirstOrDefault(p => p.ResourceType == ResourceType.Machine);
                return IsValidStateForNormalization((firstMachine.ExchangeData as ManufacturingOrderResources).Status);
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Snapshots the current queue, setup, run and stock start and end stamps into a
        /// PlanningNormalizatiionData record. It then moves the task, or every member of its tool
        /// group, back to the original start, marks the task and its parent Changed, and stores the
        /// record in the model.
        /// </summary>
        private void ExecNormalizeTask(object param)
        {
            try
            {
                var model = GetModelFromParam(param);
                var opData = (ExchangeData as ManufacturingOrderResources);
                PlanningNormalizatiionData normalizationData = new PlanningNormalizatiionData();
                normalizationData.Created = false;
                normalizationData.BaseEntry = this.ManufacturingOrderDocEntry;
                normalizationData.BaseLine = (ExchangeData as ManufacturingOrderResources).LineNum;

                // ManufacturingOrderResources keeps each phase's date and time in separate fields,
                // so they are merged into one DateTime per stamp.
                normalizationData.RunStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.RunStart, opData.RunStartTime);
                normalizationData.QueueStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.QueueStart, opData.QueueStartTime);

                normalizationData.SetupStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.SetupStart, opData.SetupStartTime);
                normalizationData.StockStart = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.StockStart, opData.StockStartTime);

                normalizationData.RunEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.RunEnd, opData.RunEndTime);
                normalizationData.QueueEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.QueueEnd, opData.QueueEndTime);
                normalizationData.SetupEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.SetupEnd, opData.SetupEndTime);
                normalizationData.StockEnd = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(opData.StockEnd, opData.StockEndTime);

                // Every group member gets the same start, so machine and tools stay aligned on
                // their shared schedule.
                if (ToolManagmentAffected)
                {
                    foreach (var tool in RelatedTools)
                    {
                        tool.Start = opData.OriginalStartDateTime;
                    }
                    this.Changed = true;
                }
                else
                {
                    this.Start = opData.OriginalStartDateTime;
                    this.Changed = true;
                }

                (this.Parent as TaskItem).Changed = true;
                // Only a ResourcePlanningModel parameter gets a visual refresh here; with a plain
                // GantModel the record is only stored.
                if (param is ResourcePlanningModel)
                {
                    (param as ResourcePlanningModel).NormalizeVisualUpdate(this);
                }
                // Added last, so a failure in any earlier step leaves no record behind and the
                // exception is only logged.
                model.NormalizationData.Add(normalizationData);
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        /// <summary>
        /// Reports whether some resource refuses an UpdateStart move. At the top two levels (no
        /// parent or no grandparent) it tests this task's direct children. Deeper down it climbs to
        /// the order through Parent.Parent and tests every resource of every operation in that
        /// order.
        /// </summary>
        public bool HasFreeze()
        {
            if (this.Parent == null || this.Parent.Parent == null)
            {
                foreach (var operation in Childs)
                {
                    if (!(operation as TaskItem).CanMove(Controls.Thumbs.ProcessForceDragRole.UpdateStart))
                    {
                        return true;
                    }
                }
                return false;
            }
            var currentMor = this.Parent.Parent as TaskItem;
            foreach (var operation in currentMor.Childs)
            {
                foreach (var tool in operation.Childs)
                {
                    if (!(tool as TaskItem).CanMove(Controls.Thumbs.ProcessForceDragRole.UpdateStart))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Both bounds count this task's own freeze. GetMax therefore returns the task's own start
        /// when the task itself cannot move.
        /// </summary>
        public TimeInterval GetFreezeMinMax()
        {
            return new TimeInterval(GetMin(this, false), GetMax(this, false));
        }

        /// <summary>
        /// Depth-first search backwards through predecessor operations. It returns true as soon as
        /// an operation has a non-Labour child that cannot move. Each operation reached is appended
        /// to visitedOperations.
        /// </summary>
        private bool FindFreezeBackward(TaskItem item, List<TaskItem> visitedOperations, bool ignoreCurrentFreeze = false, TaskItem ommitItem = null)
        {
            if (item.PreviouseOperations == null || !item.PreviouseOperations.Any())
            {
                visitedOperations.Add(item);
                if (!ignoreCurrentFreeze)
                {
                    return item.Childs.Any(p => p.ResourceType != ResourceType.Labour && !p.CanMove(ProcessForceDragRole.UpdateStart));
                }
                return item.Childs.Where(p => p != ommitItem || (ommitItem.ToolManagmentAffected && !ommitItem.RelatedTools.Contains(p))).Any(p => p.ResourceType != ResourceType.Labour && !p.CanMove(ProcessForceDragRole.UpdateStart));
            }

            visitedOperations.Add(item);
            var freeze = item.Childs.Where(k => !ignoreCurrentFreeze || (ignoreCurrentFreeze && k != ommitItem || (ommitItem.ToolManagmentAffected && !ommitItem.RelatedTools.Contains(k)))).Any(p => p.ResourceType != ResourceType.Labour && !p.CanMove(ProcessForceDragRole.UpdateStart));
            if (!freeze)
            {
                foreach (var previousOperation in item.PreviouseOperations)
                {
                    if (FindFreezeBackward(previousOperation as TaskItem, visitedOperations, ignoreCurrentFreeze, ommitItem))
                    {
                        return true;
                    }
                }
                return false;
            }
            return freeze;
        }

        /// <summary>
        /// Always DateTime.MinValue, so frozen tasks never limit how early a task may start.
        /// </summary>
        public DateTime GetMin(TaskItem item, bool ommitCurrentItem = false)
        {
            return DateTime.MinValue;
        }

        /// <summary>
        /// Latest start this item may take without running into a frozen resource further along the
        /// routing. If the item itself cannot move and is not omitted, its own start is the answer.
        /// Otherwise the nearest frozen resource on each downstream branch is found, a finish limit
        /// is carried back along every path to this item's operation, and the earliest limit is
        /// turned into a start. It returns MaxValue when nothing downstream is frozen.
        /// </summary>
        public DateTime GetMax(TaskItem item, bool ommitCurrentItem = false)
        {
            if (ommitCurrentItem == false && !item.CanMove(ProcessForceDragRole.UpdateStart))
            {
                return item.Start;
            }

            // The item is expected to be a Resource, so its Parent is the operation where the
            // downstream search begins.
            var operation = item.Parent as TaskItem;
            // Passing this as ommitItem together with the flag lets a caller leave the current
            // task's own freeze, or its tool group, out of the search.
            var frezedOperationFind = GetFrezedTaskRight(operation, ommitCurrentItem, this);

            if (frezedOperationFind.Any())
            {
                DateTime minimumDate = DateTime.MaxValue;
                foreach (var oper in frezedOperationFind)
                {
                    // A frozen resource needs its predecessors finished before its queue begins,
                    // so the limit starts at its start minus its queue duration.
                    var securedFinish = oper.Start - oper.QueueDuration;
                    var securedFinishOperation = oper.Parent as TaskItem;
                    // Each path lists the operations from the frozen resource's operation back to
                    // the current one. The inner loop skips both ends: the frozen end is already
                    // in securedFinish, and the current end is handled by the final calculation.
                    var allPaths = TaskMovingManager.GetBackwardPaths(securedFinishOperation, operation);

                    foreach (var path in allPaths)
                    {
                        var startFromOperationFinish = securedFinish;
                        foreach (var operationInPath in path.Where(p => p != securedFinishOperation && p != operation))
                        {
                            var currentMinimumDate = startFromOperationFinish;
                            var tasks = operationInPath.Childs.Where(p => p.ResourceType == ResourceType.Machine || p.ResourceType == ResourceType.Subcontractor).Cast<TaskItem>();
                            foreach (var task in tasks)
                            {
                                // Latest start of this resource so that its stock ends by the
                                // limit carried back along the path, minus its queue. The lowest
                                // value among parallel resources governs the operation.
                                var tsapstCalculation = task.CurrentSchedule.GetStart(startFromOperationFinish - task.StockDuration, task.Effort) - task.QueueDuration;
                                if (tsapstCalculation < currentMinimumDate)
                                {
                                    currentMinimumDate = tsapstCalculation;
                                }
                            }
                            startFromOperationFinish = currentMinimumDate;
                        }
                        // With several paths between the same two operations, the earliest limit
                        // carried back wins.
                        if (startFromOperationFinish < securedFinish)
                        {
                            securedFinish = startFromOperationFinish;
                        }
                    }

                    // With several frozen resources downstream, the earliest limit among them
                    // governs.
                    if (securedFinish < minimumDate)
                    {
                        minimumDate = securedFinish;
                    }
                }
                // Example on a continuous schedule: limit 12:00, stock 1h, effort 3h, queue 30m.
                // GetStart(11:00, 3h) gives 08:00, and subtracting the queue gives 07:30 as the
                // latest start.
                return item.CurrentSchedule.GetStart(minimumDate - item.StockDuration, item.Effort) - item.QueueDuration;
            }
            return DateTime.MaxValue;
        }

        /// <summary>
        /// For an operation, returns the first non-Labour child that cannot move, reporting a
        /// frozen Tool as the Machine of its group. When no child is frozen, it recurses into every
        /// next operation and joins the results, so each branch contributes at most its nearest
        /// frozen resource. Non-operation items start from their parent, and null gives an empty
        /// array.
        /// </summary>
        public static TaskItem[] GetFrezedTaskRight(TaskItem item, bool ignoreCurrentFreeze = false, TaskItem ommitItem = null)
        {
            if (item == null)
            {
                return new TaskItem[0];
            }

            if (item.Type == TaskType.Operation)
            {
                // With ignoreCurrentFreeze set, ommitItem is left out. If ommitItem is
                // tool-managed, every member of its RelatedTools list is left out instead, so the
                // caller's own group never counts as frozen. With the flag off, every non-Labour
                // child is tested.
                var freezedTaskRight = item.Childs.Where(k => k.ResourceType != ResourceType.Labour && (!ignoreCurrentFreeze || (ignoreCurrentFreeze && k != ommitItem && !ommitItem.ToolManagmentAffected || (ommitItem.ToolManagmentAffected && !ommitItem.RelatedTools.Contains(k))))).FirstOrDefault(p => !p.CanMove(ProcessForceDragRole.UpdateStart));
                if (freezedTaskRight != null)
                {
                    TaskItem toolToTest;
                    if (freezedTaskRight.ResourceType == ResourceType.Tool)
                    {
                        // First throws when the tool's group has no Machine member.
                        toolToTest = freezedTaskRight.RelatedTools.First(p => p.ResourceType == ResourceType.Machine) as TaskItem;
                    }
                    else
                    {
                        toolToTest = freezedTaskRight as TaskItem;
                    }
                    return new TaskItem[] { toolToTest };
                }

                // For operations NextOperations is never null, so an operation without successors
                // falls through the loop and returns an empty array.
                if (item.NextOperations != null)
                {
                    List<TaskItem> operations = new List<TaskItem>();

                    foreach (TaskItem nextOperation in item.NextOperations)
                    {
                        operations.AddRange(GetFrezedTaskRight(nextOperation, ignoreCurrentFreeze, ommitItem));
                    }
                    return operations.ToArray();
                }
                return new TaskItem[0];
            }

            // A Resource, or any other non-operation item, starts the search at its own operation.
            return GetFrezedTaskRight(item.Parent as TaskItem, ignoreCurrentFreeze, ommitItem);
        }

        private bool _ISVisible = true;

        public bool IsVisible
        {
            get
            {
                return _ISVisible;
            }
            set
            {
                _ISVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Only an order computes the answer; every other type asks its Parent, recursing up to the
        /// order.
        /// </summary>
        public bool ReschedulingRequired
        {
            get
            {
                if (Type == TaskType.MOR)
                {
                    return IsReschedulingRequired();
                }
                return Parent.ReschedulingRequired;
            }
        }

        /// <summary>
        /// True when the order has received quantity and at least one resource under any of its
        /// operations is active; otherwise false.
        /// </summary>
        private bool IsReschedulingRequired()
        {
            bool result = false;
            foreach (var oper in Childs)
            {
                foreach (var rsc in oper.Childs)
                {
                    if (rsc.Active && ReceiptedQuantity > 0)
                    {
                        return true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Copies this task's current LockWholeMO value to every resource and operation of its
        /// order, and to the order itself.
        /// </summary>
        private void ExecLockWholeMO(object param)
        {
            PropagateLockValue(LockWholeMO);
        }

        private void PropagateLockValue(bool value)
        {
            // ToArray snapshots the operation list before the writes. Values that already match
            // are skipped, so no PropertyChanged is raised for them. Each real write is in
            // FieldsThatAffectsFormMode and marks the parent Changed.
            foreach (var operation in MorTask.Childs.ToArray())
            {
                foreach (var rsc in operation.Childs)
                {
                    if (rsc.LockWholeMO != value)
                    {
                        (rsc as TaskItem).LockWholeMO = value;
                    }
                }
                if (operation.LockWholeMO != value)
                {
                    (operation as TaskItem).LockWholeMO = value;
                }
            }
            (MorTask as TaskItem).LockWholeMO = value;
        }

        /// <summary>
        /// Scrolls only when Start already lies strictly inside the current timeline page;
        /// otherwise nothing happens.
        /// </summary>
        private void execGoTORectangle(object param)
        {
            ExtendedGantt er = (ExtendedGantt)param;
            if (er.TimelinePageStart < Start && Start < er.TimelinePageFinish)
            {
                er.ScrollTo(Start);
                return;
            }
        }

        /// <summary>
        /// Text of a named field. Start and Finish go through UnifyDatesHelper.Conversion, and
        /// efforts use TimeSpan.ToString. Any other field name returns an empty string.
        /// </summary>
        public string GetValue(string FieldName)
        {
            switch (FieldName)
            {
                case "Start":
                    return Controls.Helpers.UnifyDatesHelper.Conversion(Start, true);

                case "Finish":
                    return Controls.Helpers.UnifyDatesHelper.Conversion(Finish, true);

                case "SetupEffort":
                    return SetupEffort.ToString();

                case "RunEffort":
                    return RunEffort.ToString();

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// This overload always allows the change; the overload that takes a resource does the real
        /// checks.
        /// </summary>
        public bool CanChangeAllocation()
        {
            return true;
        }

        /// <summary>
        /// Rebuilds the "Resources" table in Presentation. A Resource task edits its own first row
        /// and then has its operation rebuild. An operation clears the table and adds one row per
        /// non-Labour child with code, name and type. A failure, such as a missing "Resources"
        /// content or an empty Assignments list, is logged and swallowed.
        /// </summary>
        private void UpdatePresentation()
        {
            try
            {
                if (Type == TaskType.Resource)
                {
                    var resourceConent = Presentation.Content.First(p => p.ContentType == "Resources");
                    resourceConent.Rows[0].Row[0].Text = this.ResourceCode;
                    resourceConent.Rows[0].Row[1].Text = (Assignments.First().ResourceItem as Resource).ResourceName;
                    resourceConent.Rows[0].Row[1].Text = (Assignments.First().ResourceItem as Resource).ResourceType;
                    (Parent as TaskItem).UpdatePresentation();
                }
                else
                {
                    var resourceConent = Presentation.Content.First(p => p.ContentType == "Resources");
                    resourceConent.Rows.Clear();
                    foreach (var op in Childs.Where(p => p.ResourceType != ResourceType.Labour))
                    {
                        PresentationRow resRow = new PresentationRow();
                        resRow.Row.Add(new PresentationItem() { ID = "1", Text = op.ResourceCode });
                        resRow.Row.Add(new PresentationItem() { ID = "2", Text = (op.Assignments.First().ResourceItem as Resource).ResourceName });
                        resRow.Row.Add(new PresentationItem() { ID = "3", Text = (op.Assignments.First().ResourceItem as Resource).ResourceType });
                        resourceConent.Rows.Add(resRow);
                    }
                }
            }
            catch (Exception ex) { CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog("Update Presentation Failed ", ex); }
        }

        /// <summary>
        /// Recursively collects the calendars of non-Labour resources of every predecessor
        /// operation, then of their predecessors, depth first. An operation reached through several
        /// paths adds its calendars once per path.
        /// </summary>
        private List<Callendar> CollectPredacessorsCallendars(TaskItem operation)
        {
            List<Callendar> toReturn = new List<Callendar>();
            if (operation.Predecessors == null)
            {
                return toReturn;
            }
            foreach (var predecessorOperation in operation.Predecessors)
            {
                var op = predecessorOperation.TaskItem as TaskItem;
                var callendars = op.Childs.Where(p => p.ResourceType != ResourceType.Labour).Select(p => (p.Assignments.FirstOrDefault().ResourceItem as Resource).ResourceCallendar);
                toReturn.AddRange(callendars);
                toReturn.AddRange(CollectPredacessorsCallendars(op));
            }

            return toReturn;
        }

        /// <summary>
        /// Dry run of ChangeAllocation that changes nothing. It builds the same durations and
        /// calendar and returns false wherever ChangeAllocation would throw
        /// CannotChangeAllocationException.
        /// </summary>
        public bool CanChangeAllocation(DlhSoft.Windows.Data.Resource res, ManufacturingOrderResources resourceInformations)
        {
            var newResource = ((Resource)res.Item);
            var currentRscType = (Assignments.First().ResourceItem as Resource).RscType;
            TimeSpan newSetupEffort = ComputeTimeSpan(resourceInformations.SetupRateType, resourceInformations.SetupValue);
            TimeSpan newQueueDuration = ComputeTimeSpan(resourceInformations.QueueRateType, resourceInformations.QueueValue);
            TimeSpan newStockDuration = ComputeTimeSpan(resourceInformations.StockRateType, resourceInformations.StockValue);
            // Run time under the new resource's rate for this task's QuantityPerResource;
            // ComputeRunTimeSpan shows the formula.
            TimeSpan newRunEffort = ComputeRunTimeSpan(resourceInformations, QuantityPerResource);

            // The check compares setup plus run with the task's current Effort.
            newRunEffort = newRunEffort + newSetupEffort;
            Callendar callendarToUse = null;
            // A tool group is planned on a calendar built from all its members, with this member's
            // calendar swapped for the new resource's.
            if (ToolManagmentAffected)
            {
                List<Callendar> callendars = new List<Callendar>();
                foreach (var tool in RelatedTools)
                {
                    if (tool == this)
                    {
                        callendars.Add(newResource.ResourceCallendar);
                    }
                    else
                    {
                        callendars.Add((tool.Assignments.First().ResourceItem as Resource).ResourceCallendar);
                    }
                }
                callendarToUse = new Callendar(callendars);
            }
            else
            {
                callendarToUse = newResource.ResourceCallendar;
            }

            bool Force = true;
            DateTime startToCompare = Start;
            var schedule = new Schedule("", callendarToUse.DayProvider);
            // Only a longer effort can collide with a frozen neighbour, so equal or shorter
            // efforts skip the range checks and are accepted.
            if (newRunEffort > Effort)
            {
                TaskMovingInfo interval = new TaskMovingInfo();
                interval.Task = this;
                // TaskMovingInfo supplies the range between frozen neighbours. Queue time is added
                // at its start and stock time taken off its end because those phases lie outside
                // the effort.
                if (interval.HasFreezeElement)
                {
                    var availableRange = interval.PossibleTimeRange;
                    if (availableRange.Start != DateTime.MinValue)
                    {
                        availableRange.Start = availableRange.Start + newQueueDuration;
                    }
                    if (availableRange.Finish != DateTime.MaxValue)
                    {
                        availableRange.Finish = availableRange.Finish - newStockDuration;
                    }
                    // With an open left edge only the right edge matters. If finishing from the
                    // current start would overrun, the start is pulled earlier so the work ends
                    // exactly at the limit.
                    if (availableRange.Start == DateTime.MinValue)
                    {
                        if (schedule.GetFinish(this.Start, newRunEffort) > availableRange.Finish)
                        {
                            Force = false;
                            startToCompare = schedule.GetStart(availableRange.Finish, newRunEffort);
                        }
                    }
                    else if (availableRange.Finish == DateTime.MaxValue)
                    {
                    }
                    else if (schedule.GetEffort(availableRange.Start, availableRange.Finish) < newRunEffort)
                    {
                        // With both edges bounded, the range must hold the whole new effort.
                        // Example on a continuous schedule: a range of 08:00 to 12:00 holds 4h, so
                        // a 5h effort is refused.
                        return false;
                    }
                    else if (schedule.GetFinish(this.Start, newRunEffort) > availableRange.Finish)
                    {
                        // Example: with the range 08:00 to 12:00 and a 3h effort starting at
                        // 10:00, the finish of 13:00 overruns, so the start moves to 09:00.
                        Force = false;
                        startToCompare = schedule.GetStart(availableRange.Finish, newRunEffort);
                    }
                }
            }

            // An earlier start is refused only when it also falls before the parent operation's
            // start and that operation has predecessors.
            if (!Force)
            {
                if (startToCompare < Start)
                {
                    var parentOp = Parent as TaskItem;
                    if (startToCompare < parentOp.Start && parentOp.Predecessors != null && parentOp.Predecessors.Any())
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same range checks as CanChangeAllocation, but each refusal throws
        /// CannotChangeAllocationException. Afterwards it may move Start earlier, replace
        /// ExchangeData with resourceInformations, carry identity fields over from the old record,
        /// swap the assigned resource, and recompute durations and schedule. It then refreshes the
        /// presentation and dependency lags.
        /// </summary>
        public void ChangeAllocation(DlhSoft.Windows.Data.Resource res, ManufacturingOrderResources resourceInformations)
        {
            var newResource = ((Resource)res.Item);
            // Set first, so the task stays marked Changed even when a later check throws.
            Changed = true;
            var assignment = Assignments.First();
            // Read before the assignment is swapped. The type of the resource being replaced
            // decides below whether this member leads the tool group as a Machine or follows its
            // machine.
            var currentRscType = (assignment.ResourceItem as Resource).RscType;
            TimeSpan newSetupEffort = ComputeTimeSpan(resourceInformations.SetupRateType, resourceInformations.SetupValue);
            TimeSpan newQueueDuration = ComputeTimeSpan(resourceInformations.QueueRateType, resourceInformations.QueueValue);
            TimeSpan newStockDuration = ComputeTimeSpan(resourceInformations.StockRateType, resourceInformations.StockValue);
            TimeSpan newRunEffort = ComputeRunTimeSpan(resourceInformations, QuantityPerResource);
            TimeSpan totalEffort;

            totalEffort = newRunEffort + newSetupEffort;

            Callendar callendarToUse = null;
            if (ToolManagmentAffected)
            {
                List<Callendar> callendars = new List<Callendar>();
                foreach (var tool in RelatedTools)
                {
                    if (tool == this)
                    {
                        callendars.Add(newResource.ResourceCallendar);
                    }
                    else
                    {
                        callendars.Add((tool.Assignments.First().ResourceItem as Resource).ResourceCallendar);
                    }
                }
                callendarToUse = new Callendar(callendars);
            }
            else
            {
                callendarToUse = newResource.ResourceCallendar;
            }

            bool Force = true;
            DateTime startToCompare = Start;
            var schedule = new Schedule("", callendarToUse.DayProvider);
            if (totalEffort > Effort)
            {
                TaskMovingInfo interval = new TaskMovingInfo();
                interval.Task = this;
                if (interval.HasFreezeElement)
                {
                    var availableRange = interval.PossibleTimeRange;
                    if (availableRange.Start != DateTime.MinValue)
                    {
                        availableRange.Start = availableRange.Start + newQueueDuration;
                    }
                    if (availableRange.Finish != DateTime.MaxValue)
                    {
                        availableRange.Finish = availableRange.Finish - newStockDuration;
                    }
                    if (availableRange.Start == DateTime.MinValue)
                    {
                        if (schedule.GetFinish(this.Start, totalEffort) > availableRange.Finish)
                        {
                            Force = false;
                            startToCompare = schedule.GetStart(availableRange.Finish, totalEffort);
                        }
                    }
                    else if (availableRange.Finish == DateTime.MaxValue)
                    {
                    }
                    else if (schedule.GetEffort(availableRange.Start, availableRange.Finish) < totalEffort)
                    {
                        throw new CannotChangeAllocationException("Not enougth effort ");
                    }
                    else if (schedule.GetFinish(this.Start, totalEffort) > availableRange.Finish)
                    {
                        Force = false;
                        startToCompare = schedule.GetStart(availableRange.Finish, totalEffort);
                    }
                }
            }

            if (Force == false)
            {
                if (startToCompare < Start)
                {
                    var parentOp = Parent as TaskItem;
                    if (startToCompare < parentOp.Start && parentOp.Predecessors != null && parentOp.Predecessors.Any())
                    {
                        throw new CannotChangeAllocationException();
                    }
                }
                // The Start write runs the PropertyChanged handler, which recomputes queue, run
                // and stock times on the old durations. The new durations are applied further
                // down.
                Start = startToCompare;
            }

            // The new record brings only rates, values and the new resource identity. Line,
            // operation, hash, tool group, activity and history fields are copied from the old
            // record.
            var oldData = this.ExchangeData as ManufacturingOrderResources;

            this.ExchangeData = resourceInformations;
            ManufacturingOrderResources.Changeallocation(oldData, resourceInformations);

            resourceInformations.BaseRscLineNum = oldData.BaseRscLineNum;
            resourceInformations.NewResource = oldData.NewResource;
            RunRate = resourceInformations.RunRateType;
            RunValue = resourceInformations.RunValue;
            HasCycles = resourceInformations.HasCycles;
            CycleCap = resourceInformations.CycleCapacity;
            resourceInformations.OperationCode = oldData.OperationCode;
            resourceInformations.ResourceCode = newResource.ResourceCode;
            resourceInformations.ResourceName = newResource.ResourceName;
            // Keeps the first resource ever assigned: once OriginalResourceCode is set, later
            // changes leave it alone.
            resourceInformations.OriginalResourceCode = string.IsNullOrEmpty(oldData.OriginalResourceCode) ? oldData.ResourceCode : oldData.OriginalResourceCode;
            resourceInformations.LineNum = oldData.LineNum;
            resourceInformations.OperationID = oldData.OperationID;
            resourceInformations.Hash = oldData.Hash;
            resourceInformations.RelatedToolsGroup = oldData.RelatedToolsGroup;
            resourceInformations.Active = oldData.Active;
            resourceInformations.Created = oldData.Created;
            resourceInformations.HistoricalData = oldData.HistoricalData;
            resourceInformations.MachineLineNum = oldData.MachineLineNum;

            this.RunRate = resourceInformations.RunRateType;
            this.ResourceCode = resourceInformations.ResourceCode;
            assignment.ResourceItem = newResource;

            // The group schedule is rebuilt after the assignment swap, so this member now
            // contributes the new resource's calendar and every member gets the same Schedule.
            if (ToolManagmentAffected)
            {
                List<Callendar> callendars = new List<Callendar>();
                foreach (var tool in RelatedTools)
                {
                    callendars.Add((tool.Assignments.First().ResourceItem as Resource).ResourceCallendar);
                }

                Callendar callendar = new Callendar(callendars);

                var schedule2 = new Schedule("Multi", callendar.DayProvider);
                foreach (var tool in RelatedTools)
                {
                    tool.Schedule = schedule2;
                    if (currentRscType == ResourceType.Tool)
                    {
                        tool.Effort = tool.Effort;
                    }
                }

                // When a Machine was replaced, its new efforts are pushed to every other member,
                // and those members are pointed at the new machine code.
                if (currentRscType == ResourceType.Machine)
                {
                    QueueDuration = newQueueDuration;
                    StockDuration = newStockDuration;
                    RunEffort = newRunEffort;
                    SetupEffort = newSetupEffort;
                    Effort = RunEffort + SetupEffort;
                    Code = resourceInformations.ResourceCode;
                    ResourceCode = resourceInformations.ResourceCode;
                    foreach (var tool in RelatedTools.Where(p => p != this))
                    {
                        tool.RunEffort = newRunEffort;
                        tool.SetupEffort = newSetupEffort;
                        tool.Effort = RunEffort + SetupEffort;
                        tool.MachineCode = ResourceCode;
                    }
                }
                else
                {
                    // When a tool was replaced, the machine is found by MachineCode and the other
                    // members copy its code and efforts, so the whole group keeps one timing.
                    var machine = RelatedTools.FirstOrDefault(p => p.ResourceCode == MachineCode);
                    foreach (var tool in RelatedTools)
                    {
                        if (tool != machine)
                        {
                            tool.MachineCode = machine.ResourceCode;
                            tool.RunEffort = machine.RunEffort;
                            tool.SetupEffort = machine.SetupEffort;
                            tool.Effort = machine.Effort;
                        }
                    }
                }
            }
            else
            {
                QueueDuration = newQueueDuration;
                StockDuration = newStockDuration;
                RunEffort = newRunEffort;
                SetupEffort = newSetupEffort;
                Effort = RunEffort + SetupEffort;
                Code = resourceInformations.ResourceCode;
                ResourceCode = resourceInformations.ResourceCode;
            }
            UpdatePresentation();
            // Setup makes UpdateDependencyLag do both passes: stock lags toward next operations
            // and queue lags on this operation.
            UpdateDependencyLag(Gantt.Tasks.TaskItem.ChangeType.Setup);
        }

        /// <summary>
        /// Adds a resource that shares this operation's quantity. It creates a new Resource task
        /// beside this one, plus a companion task when resourceInformations names a related
        /// resource, gives it the new durations and inserts it after this task in model.Tasks. It
        /// then recomputes run effort for this task and every other Machine sister at the new
        /// per-resource quantity.
        /// </summary>
        public void AddNewAllocation(DlhSoft.Windows.Data.Resource res, ManufacturingOrderResources resourceInformations, Model.GantModel model)
        {
            resourceInformations.NewResource = true;
            var resourceToAdd = ((Resource)res.Item);
            var restask = new TaskItem();
            // The new task takes the position after the highest position among its sisters.
            restask.Position = Sisters.Max(p => p.Position) + 1;
            restask.Code = resourceToAdd.ResourceCode;
            restask.ResourceCode = resourceToAdd.ResourceCode;
            var assg = new AssigmentItem();
            assg.ResourceItem = resourceToAdd;
            ((List<IAssignmentItem>)restask.Assignments).Add(assg);
            restask.Name = resourceToAdd.ResourceName;
            // The +1 counts the resource being added. Example: sisters with 60 and 40 units, one
            // of them a Machine: (60 + 40) / (1 + 1) = 50 per resource.
            double quantity = Sisters.Sum(p => p.QuantityPerResource) / (Sisters.Where(p => (p.Assignments.First().ResourceItem as Resource).RscType == ResourceType.Machine).Count() + 1);
            restask.QuantityPerResource = quantity;
            resourceInformations.OperationID = (Parent as TaskItem).ID;
            restask.Rate = resourceInformations.RunRateType;
            restask.Ratio = resourceInformations.RunValue;
            restask.Indentation = 2;
            restask.Type = TaskType.Resource;
            restask.Sisters = Sisters;
            restask.Parent = Parent;
            restask.ExceededRequiredDate = ExceededRequiredDate;
            resourceInformations.ResourceName = resourceToAdd.ResourceName;
            var order = (this.Parent.Parent.ExchangeData as ManufacturingOrder);
            // A non-empty RelatedTooool makes the new resource a tool group. A second task is
            // built, and the two share one RelatedTools list and one Schedule.
            bool toolManagementAffects = !string.IsNullOrEmpty(resourceInformations.RelatedTooool);
            restask.ToolManagmentAffected = toolManagementAffects;

            TimeSpan newSetupEffort = ComputeTimeSpan(resourceInformations.SetupRateType, resourceInformations.SetupValue);
            TimeSpan newQueueDuration = ComputeTimeSpan(resourceInformations.QueueRateType, resourceInformations.QueueValue);
            TimeSpan newStockDuration = ComputeTimeSpan(resourceInformations.StockRateType, resourceInformations.StockValue);
            TimeSpan newRunEffort = ComputeRunTimeSpan(resourceInformations, QuantityPerResource);
            if (toolManagementAffects)
            {
                List<IPFTaskItem> rt = new List<IPFTaskItem>();

                TaskItem machine = new TaskItem();
                rt.Add(machine);
                rt.Add(restask);
                machine.Type = TaskType.Resource;
                restask.RelatedTools = rt;
                machine.Code = resourceInformations.RelatedTooool;
                machine.RelatedTools = rt;
                machine.Sisters = restask.Sisters;
                machine.Sisters.Add(machine);
                machine.ExceededRequiredDate = ExceededRequiredDate;
                machine.Parent = restask.Parent;
                machine.Parent.Childs.Add(machine);
                machine.MachineCode = restask.ResourceCode;
                machine.ManufacturingOrderPriority = Parent.ManufacturingOrderPriority;
                machine.ManufacturingOrderStatus = Parent.ManufacturingOrderStatus;
                machine.ManufacturingOrderStatusisEditable = Parent.ManufacturingOrderStatusisEditable;
                var newRes = new ManufacturingOrderResources();
                machine.ExchangeData = newRes;
                newRes.ResourceCode = resourceInformations.RelatedTooool;
                newRes.OperationID = resourceInformations.OperationID;
                newRes.MachineCode = restask.ResourceCode;
                var firstOrDefault = model.Resources.FirstOrDefault(p => p.ResourceCode == resourceInformations.RelatedTooool);
                // When the related resource is missing from model.Resources, a message is shown
                // and the method returns. By then the companion is already in Sisters and in the
                // operation's Childs, while the new resource task has not been added.
                if (firstOrDefault == null)
                {
                    MessageBox.Show(string.Format("Please Add Related Resource {0}", resourceInformations.RelatedTooool));
                    return;
                }
                newRes.ResourceName = firstOrDefault.ResourceName;
                newRes.RscType = firstOrDefault.RscType;

                var assg2 = new AssigmentItem();
                assg2.ResourceItem = firstOrDefault;
                ((List<IAssignmentItem>)machine.Assignments).Add(assg2);

                // Both tasks get one Schedule built from the two resources' calendars.
                var callendar = new Callendar(new[] { resourceToAdd.ResourceCallendar, firstOrDefault.ResourceCallendar });
                var schedule = new Schedule("Multi", callendar.DayProvider);
                restask.Schedule = schedule;
                machine.Schedule = schedule;
                machine.Indentation = 2;
                // The companion goes after the new resource task, which took the highest position
                // plus one.
                machine.Position = Sisters.Max(p => p.Position) + 2;
                machine.QuantityPerResource = quantity;
                machine.QueueDuration = newQueueDuration;
                machine.ResourceCode = resourceInformations.RelatedTooool;
                machine.ToolManagmentAffected = true;
                machine.Start = Start;
                machine.SetupEffort = newSetupEffort;
                machine.QueueDuration = newQueueDuration;
                machine.RunEffort = newRunEffort;
                machine.StockDuration = newStockDuration;
                // Queue ends at the start, run begins once the setup effort has elapsed on the
                // shared schedule, and stock ends a stock duration after Finish.
                machine.QueueStartTime = machine.Start - newQueueDuration;
                machine.RunStartTime = machine.CurrentSchedule.GetFinish(machine.Start, newSetupEffort);
                machine.StockEndTime = machine.Finish + newStockDuration;

                // Inserted directly after this task. The new resource task, inserted later at the
                // same index, ends up before it.
                model.Tasks.Insert(model.Tasks.IndexOf(this) + 1, machine);
                machine.Presentation = model.BulidPresentation(order, newRes, machine);
            }
            else
            {
                restask.Schedule = resourceToAdd.Schedule;
            }
            // Type, Parent, Sisters, Schedule and the assignment are all set before Start. The
            // Start handler reads them to compute phase times and to move Labour references.
            restask.Start = Start;
            // This task's own share drops to the new per-resource quantity; its run effort is
            // recomputed below.
            this.QuantityPerResource = quantity;
            Parent.Childs.Add(restask);
            restask.SetupEffort = newSetupEffort;
            restask.QueueDuration = newQueueDuration;
            restask.RunEffort = newRunEffort;
            restask.StockDuration = newStockDuration;
            restask.Effort = newSetupEffort + newRunEffort;
            restask.QueueStartTime = restask.Start - newQueueDuration;
            restask.RunStartTime = restask.CurrentSchedule.GetFinish(restask.Start, newSetupEffort);
            restask.StockEndTime = restask.Finish + newStockDuration;
            restask.ExchangeData = resourceInformations;
            restask.Remarks = resourceInformations.Remarks;
            restask.SetupCompleatedEffort = resourceInformations.SetupComleated;
            restask.StockCompleatedDuration = resourceInformations.StockCompleated;
            restask.RunCompleatedEffort = resourceInformations.RunCompleated;
            restask.QueueCompleatedDuration = resourceInformations.QueueCompleated;
            this.Sisters.Add(restask);
            model.Tasks.Insert(model.Tasks.IndexOf(this) + 1, restask);

            // The static overload reads rates from this task's ExchangeData record rather than
            // from RunRate and RunValue on the task.
            newRunEffort = ComputeRunTimeSpan(this.ExchangeData as ManufacturingOrderResources, QuantityPerResource);
            RunEffort = newRunEffort;
            Effort = RunEffort + SetupEffort;
            if (ToolManagmentAffected)
            {
                foreach (var tool in RelatedTools)
                {
                    if (tool != this)
                    {
                        tool.RunEffort = newRunEffort;
                        tool.Effort = RunEffort + SetupEffort;
                    }
                }
            }
            // Every other Machine sister takes the new share and re-derives its run effort from
            // its own record, and its tool partners copy the result.
            foreach (var task in Sisters.Where(p => (p.Assignments.First().ResourceItem as Resource).RscType == ResourceType.Machine && p != this && p != restask))
            {
                task.QuantityPerResource = quantity;
                task.RunEffort = ComputeRunTimeSpan(task.ExchangeData as ManufacturingOrderResources, quantity);
                task.Effort = task.RunEffort + task.SetupEffort;
                if (task.ToolManagmentAffected)
                {
                    foreach (var tool in task.RelatedTools)
                    {
                        if (tool != task)
                        {
                            tool.RunEffort = task.RunEffort;
                            tool.Effort = task.Effort;
                        }
                    }
                }
            }
            // Built last, after ExchangeData and the efforts are in place.
            restask.Presentation = model.BulidPresentation(order, resourceInformations, restask);
        }

        /// <summary>
        /// Limits start at the open extremes, which UpdateTimes and the nullable setters treat as
        /// no limit.
        /// </summary>
        private DateTime _MinStart = DateTime.MinValue;
        private DateTime _MaxStart = DateTime.MaxValue;
        private DateTime _MinFinish = DateTime.MinValue;
        private DateTime _MaxFinish = DateTime.MaxValue;
        private int _NumberOfResources = 1;
        /// <summary>
        /// A List by default, because AddNewAllocation casts Assignments to
        /// List&lt;IAssignmentItem&gt; when adding.
        /// </summary>
        private IList<IAssignmentItem> _assigments = new List<IAssignmentItem>();
        private IList<IPredecessorItem> _predecessors = new List<IPredecessorItem>();
        /// <summary>
        /// Continuous time until a resource or tool-group schedule is assigned.
        /// </summary>
        private Schedule _schedule = Schedule.Continuous;
        private TimeSpan _effort = TimeSpan.Zero;
        private bool _ManufacturingOrderStatusisEditable = true;
        private List<IDocLine> _relatedLines = new List<IDocLine>();
        private List<int> _SalesOrdersDocNumbers = new List<int>();

        /// <summary>
        /// Subscribes to its own PropertyChanged first, so every later property write also runs
        /// TaskItem_PropertyChanged. Then it creates the commands. A failure is logged and leaves
        /// the task with the commands created so far.
        /// </summary>
        public TaskItem()
        {
            try
            {
                PropertyChanged += TaskItem_PropertyChanged;
                GoToRectangle = new BaseCommand(execGoTORectangle);
                Reschedule = new BaseCommand(CanReschedule, ExecReshcedule);
                GoToAllocation = new BaseCommand(ExecGoToAllocation);
                ShowOnResourceChart = new BaseCommand(canExecGoToResourceChart, ExecGoToResourceChart);
                MoveTask = new BaseCommand(canExecMoveTask, ExecMoveTask);
                DivideTask = new BaseCommand(CanDivideTask, ExecDivideTask);
                AlternateTask = new BaseCommand(CanAlternateTask, ExecAlternateTask);
                LockMO = new BaseCommand(ExecLockWholeMO);
                NormalizeTask = new BaseCommand(CanNormalizeTask, ExecNormalizeTask);
                SelectAllUp = new BaseCommand(ExecSelectAllUp);
                SelectAllDown = new BaseCommand(ExecSelectAllDown);
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog("TaskItem", ex);
            }
        }

        /// <summary>
        /// Moving is allowed only when the static planning model has a non-empty selection and
        /// every selected item is a Resource task.
        /// </summary>
        private bool canExecMoveTask(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel != null && planningModel.Model != null && planningModel.SelectedItems != null && planningModel.SelectedItems.Count > 0)
            {
                foreach (PlannedItem plannedItem in planningModel.SelectedItems)
                {
                    if (plannedItem.Item == null || plannedItem.Item.Type != TaskType.Resource)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false without a static planning model; otherwise the model decides.
        /// </summary>
        private bool CanDivideTask(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            return planningModel != null && planningModel.Model != null && planningModel.Model.CanDevideResources(this);
        }

        /// <summary>
        /// Requires a non-empty selection, and the model must accept all selected items together.
        /// </summary>
        private bool CanAlternateTask(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            return planningModel != null && planningModel.Model != null && planningModel.SelectedItems != null && planningModel.SelectedItems.Any() && planningModel.Model.CanAlternateResources(planningModel.SelectedItems);
        }

        /// <summary>
        /// Allowed only when the model accepts every selected item; a missing or empty selection
        /// disallows it.
        /// </summary>
        public bool CanReschedule(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel != null && planningModel.Model != null && planningModel.SelectedItems != null && planningModel.SelectedItems.Count > 0)
            {
                foreach (PlannedItem plannedItem in planningModel.SelectedItems)
                {
                    if (!planningModel.Model.CanReschedule(plannedItem.Item))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Bound by the UI. CanMove sets it as a side effect, so it follows the last movability
        /// check.
        /// </summary>
        public bool CanEditSetupEffort
        {
            get
            {
                return _canEditSetupEffort;
            }
            set
            {
                _canEditSetupEffort = value;
                OnPropertyChanged("CanEditSetupEffort");
            }
        }

        private bool canExecGoToResourceChart(object param)
        {
            return Type == TaskType.Resource;
        }

        /// <summary>
        /// Only switches the planning model's panel to the move-info view.
        /// </summary>
        private void ExecMoveTask(object param)
        {
            if (Model.GantModel.staticRscPlanningModel != null)
            {
                Model.GantModel.staticRscPlanningModel.RscPlannerPanelVisibility = ResourcePlanningModel.ResourcePlannerPanelVisibility.MoveInfo;
            }
        }

        private void ExecDivideTask(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel != null && planningModel.Model != null)
            {
                planningModel.Model.ExecDevideResources(this);
            }
        }

        private void ExecAlternateTask(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel != null && planningModel.Model != null)
            {
                planningModel.Model.ExecAlternateResources(this);
            }
        }

        /// <summary>
        /// param must be a visual element inside a ResourcePlanner. The model's selection is
        /// replaced by every row up to this task, then the grid selection is rebuilt row by row.
        /// BlockSendPippedMessage stays true while rows are added and is cleared just before the
        /// last one, so only the final addition happens with it false.
        /// </summary>
        private void ExecSelectAllUp(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel == null || planningModel.Model == null || param == null)
            {
                return;
            }
            var plannedItem = planningModel.ResourceTasks.FirstOrDefault(p => p.Item == this);
            if (plannedItem == null)
            {
                return;
            }
            int index = planningModel.ResourceTasks.IndexOf(plannedItem);
            // The grid loop below uses the same index on grid.Items, so the grid must list
            // ResourceTasks in the same order.
            planningModel.SelectedResourceTasks = new ObservableCollection<PlannedItem>(planningModel.ResourceTasks.Where(t => planningModel.ResourceTasks.IndexOf(t) <= index));
            var planner = (ResourcePlanner)UIHelpers.FindObject((DependencyObject)param, typeof(ResourcePlanner));
            if (planner != null && planner.ResourceTasksDataGrid != null)
            {
                DataGrid grid = planner.ResourceTasksDataGrid;
                grid.SelectedItems.Clear();
                planningModel.BlockSendPippedMessage = true;
                for (int i = 0; i <= index; i++)
                {
                    if (i == index)
                    {
                        planningModel.BlockSendPippedMessage = false;
                    }
                    grid.SelectedItems.Add(grid.Items[i]);
                }
                // Reset again after the loop, leaving the flag false in every case.
                planningModel.BlockSendPippedMessage = false;
            }
        }

        /// <summary>
        /// Mirror of ExecSelectAllUp, selecting from this task down to the last row.
        /// </summary>
        private void ExecSelectAllDown(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel == null || planningModel.Model == null || param == null)
            {
                return;
            }
            var plannedItem = planningModel.ResourceTasks.FirstOrDefault(p => p.Item == this);
            if (plannedItem == null)
            {
                return;
            }
            int index = planningModel.ResourceTasks.IndexOf(plannedItem);
            planningModel.SelectedResourceTasks = new ObservableCollection<PlannedItem>(planningModel.ResourceTasks.Where(t => planningModel.ResourceTasks.IndexOf(t) >= index));
            var planner = (ResourcePlanner)UIHelpers.FindObject((DependencyObject)param, typeof(ResourcePlanner));
            if (planner != null && planner.ResourceTasksDataGrid != null)
            {
                DataGrid grid = planner.ResourceTasksDataGrid;
                grid.SelectedItems.Clear();
                planningModel.BlockSendPippedMessage = true;
                // Example: with 10 rows and this task at index 7, rows 7, 8 and 9 are selected,
                // and the flag drops just before row 9 is added.
                for (int i = index; i < grid.Items.Count; i++)
                {
                    if (i == grid.Items.Count - 1)
                    {
                        planningModel.BlockSendPippedMessage = false;
                    }
                    grid.SelectedItems.Add(grid.Items[i]);
                }
                planningModel.BlockSendPippedMessage = false;
            }
        }

        /// <summary>
        /// Switches to the resource tab of the enclosing ProcessForceGant, selects the resource
        /// whose code matches this task, and scrolls the resource chart to the task. It throws when
        /// no resource matches.
        /// </summary>
        private void ExecGoToResourceChart(object param)
        {
            var gantControl = (ProcessForceGant)UIHelpers.FindObject((DependencyObject)param, typeof(ProcessForceGant));
            gantControl.restab.IsSelected = true;
            ExtendedResource resourceControl = gantControl.rscControl;
            var entity = resourceControl.ResourceManager.Resources.FirstOrDefault(p => (p.Item as Resource).ResourceCode == ResourceCode);
            resourceControl.SelectedItem = entity.Item as Resource;
            ScrollTo(resourceControl);
        }

        /// <summary>
        /// Accepts an ExtendedResource directly, or an element inside a Gantt. When no
        /// ExtendedGantt encloses the element, it selects the Gantt tab of the enclosing
        /// ProcessForceGant and uses its MorControl. Errors are logged.
        /// </summary>
        private void ExecGoToAllocation(object param)
        {
            try
            {
                if (param.GetType() == typeof(ExtendedResource))
                {
                    ScrollTo((ExtendedResource)param);
                }
                else
                {
                    var element = (DependencyObject)param;
                    var gantt = (ExtendedGantt)UIHelpers.FindObject(element, typeof(ExtendedGantt));
                    if (gantt == null)
                    {
                        var gantControl = (ProcessForceGant)UIHelpers.FindObject(element, typeof(ProcessForceGant));
                        gantControl.gantTab.IsSelected = true;
                        gantt = gantControl.MorControl;
                    }
                    ScrollTo(gantt);
                }
            }
            catch (Exception ex)
            {
                CylaLia.ProcessForce.Gantt.ui.Helpers.ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
            }
        }

        /// <summary>
        /// Skips tasks whose dates are unset. Otherwise the page gets one day of margin before
        /// Start and at least five days after Finish. The control then shows Start and scrolls to
        /// the selected item, and the page end is stretched when the page is shorter than the
        /// control can display.
        /// </summary>
        public void ScrollTo(ExtendedResource er)
        {
            if (Start.Date == DateTime.MinValue || Finish.Date == DateTime.MinValue)
            {
                return;
            }
            var model = er.DataContext as Model.GantModel;
            double totalDays = (model.RsxControlMaxDate - model.RsxControlMinDate).TotalDays;
            // Width in days of the visible area: desired width divided by the model's full day
            // range gives pixels per day. Example: 5000 px over 100 days is 50 px per day, so 1000
            // px of actual width shows 20 days.
            double visibleDays = er.ActualWidth / (er.DesiredSize.Width / totalDays);
            if (er.TimelinePageStart > Start)
            {
                er.TimelinePageStart = Start.Date.AddDays(-1);
            }
            // Example: finish on the 10th with the page ending on the 12th is under five days, so
            // the page end moves to the 15th.
            if ((er.TimelinePageFinish - Finish).TotalDays < 5)
            {
                er.TimelinePageFinish = Finish.Date.AddDays(5);
            }
            er.DisplayedTime = Start;
            er.ScrollTo(er.SelectedItem);
            double pageDays = (er.TimelinePageFinish - er.TimelinePageStart).TotalDays;
            if (pageDays < visibleDays)
            {
                er.TimelinePageFinish = er.TimelinePageFinish.AddDays(visibleDays - pageDays);
            }
        }

        /// <summary>
        /// Same page and scroll logic as the resource-chart overload, applied to a Gantt.
        /// </summary>
        public void ScrollTo(ExtendedGantt er)
        {
            if (Start.Date == DateTime.MinValue || Finish.Date == DateTime.MinValue)
            {
                return;
            }
            var model = er.DataContext as Model.GantModel;
            double totalDays = (model.RsxControlMaxDate - model.RsxControlMinDate).TotalDays;
            double visibleDays = er.ActualWidth / (er.DesiredSize.Width / totalDays);
            if (er.TimelinePageStart > Start)
            {
                er.TimelinePageStart = Start.Date.AddDays(-1);
            }
            if ((er.TimelinePageFinish - Finish).TotalDays < 5)
            {
                er.TimelinePageFinish = Finish.Date.AddDays(5);
            }
            er.DisplayedTime = Start;
            er.ScrollTo(er.SelectedItem);
            double pageDays = (er.TimelinePageFinish - er.TimelinePageStart).TotalDays;
            if (pageDays < visibleDays)
            {
                er.TimelinePageFinish = er.TimelinePageFinish.AddDays(visibleDays - pageDays);
            }
        }

        /// <summary>
        /// Reschedules each selected TaskItem. It then refreshes the selected resource if the
        /// planning model can plan at its update date.
        /// </summary>
        private void ExecReshcedule(object param)
        {
            var planningModel = Model.GantModel.staticRscPlanningModel;
            if (planningModel != null && planningModel.Model != null && planningModel.SelectedItems != null)
            {
                foreach (PlannedItem plannedItem in planningModel.SelectedItems)
                {
                    if (plannedItem.Item is TaskItem)
                    {
                        planningModel.Model.ExecReschedule(plannedItem.Item);
                    }
                }
            }
            if (planningModel != null && planningModel.CanPlan(planningModel.UpdateDate))
            {
                planningModel.OnSelectedResourceChanged();
            }
        }

        /// <summary>
        /// Stores the flag and pushes it to every descendant only when Finish crossing RequiredDate
        /// changes its value. The handler calls it on a background task.
        /// </summary>
        private void UpdateExtendedRequiredDate()
        {
            bool exceeded = Finish > RequiredDate;
            if (ExceededRequiredDate != exceeded)
            {
                ExceededRequiredDate = exceeded;
                SendExtended(exceeded);
            }
        }

        /// <summary>
        /// Recursively sets the flag on every descendant; the setter notifies only on real changes.
        /// </summary>
        private void SendExtended(bool value)
        {
            if (Childs == null)
            {
                return;
            }
            foreach (var child in Childs)
            {
                child.ExceededRequiredDate = value;
                (child as TaskItem).SendExtended(value);
            }
        }

        /// <summary>
        /// Copies the order's priority, or otherwise its status, down the whole tree. For status,
        /// children also become non-editable and this task is marked Changed. Every property name
        /// other than "ManufacturingOrderPriority" is treated as status.
        /// </summary>
        public void ChangeMORStatus(string proprity)
        {
            if (Childs == null)
            {
                return;
            }
            foreach (var child in Childs)
            {
                if (proprity == "ManufacturingOrderPriority")
                {
                    child.ManufacturingOrderPriority = ManufacturingOrderPriority;
                }
                else
                {
                    child.ManufacturingOrderStatus = ManufacturingOrderStatus;
                    Changed = true;
                    child.ManufacturingOrderStatusisEditable = false;
                }
                child.ChangeMORStatus(proprity);
            }
        }

        /// <summary>
        /// With UpdateTieSpanAfterQtyChanging on, recomputes run and total effort from the task's
        /// own rate fields and mirrors the quantity into ExchangeData. For resources, the Effort
        /// write in turn runs UpdateTimes(Duration).
        /// </summary>
        private void OnQtyChanged()
        {
            if (UpdateTieSpanAfterQtyChanging)
            {
                RunEffort = this.ComputeRunTimeSpan();
                Effort = RunEffort + SetupEffort;
                // Stock ends at run start plus run effort on the schedule, plus the stock
                // duration.
                StockEndTime = CurrentSchedule.GetFinish(RunStartTime, RunEffort) + StockDuration;
                if (ExchangeData is ManufacturingOrderResources)
                {
                    (ExchangeData as ManufacturingOrderResources).Quantity = QuantityPerResource;
                }
            }
        }

        public ResourceType ResourceType { get; set; }

        /// <summary>
        /// Central reaction to changes, in this order: movement flag and dynamic-field refresh,
        /// marking the parent Changed, freeze limits, order status spread, quantity recomputation
        /// and the required-date check. After that, operations and orders forward Start or Finish
        /// to a child and stop, while Resource tasks recompute their phase times.
        /// </summary>
        private void TaskItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Finish" || e.PropertyName == "Start")
            {
                WasMoved = true;
                if (HasAdditionalDynamicFields)
                {
                    if (Type == TaskType.Operation)
                    {
                        foreach (var child in Childs.Where(p => p.HasAdditionalDynamicFields))
                        {
                            // The refresh runs on thread-pool tasks, so the dynamic values update
                            // after the move, off the calling thread.
                            System.Threading.Tasks.Task.Run(() => (child as TaskItem).RefreschAdditionalTaskData());
                        }
                    }
                    else if (Type == TaskType.Resource)
                    {
                        System.Threading.Tasks.Task.Run(() => RefreschAdditionalTaskData());
                    }
                }
            }
            // Because "Changed" is itself in FieldsThatAffectsFormMode, a resource's change marks
            // its operation, whose Changed notification then marks the order.
            if (Parent != null && !(Parent as TaskItem).Changed && FieldsThatAffectsFormMode.Contains(e.PropertyName))
            {
                (Parent as TaskItem).Changed = true;
            }
            if (e.PropertyName == "Freeze")
            {
                OnFreezeChanged();
            }
            if (Type == TaskType.MOR && (e.PropertyName == "ManufacturingOrderStatus" || e.PropertyName == "ManufacturingOrderPriority"))
            {
                ChangeMORStatus(e.PropertyName);
                Changed = true;
            }
            if (e.PropertyName == "QuantityPerResource" || e.PropertyName == "NumberOfResources" || e.PropertyName == "RunValue"
                || e.PropertyName == "RunRate" || e.PropertyName == "HasCycles" || e.PropertyName == "CycleCap")
            {
                OnQtyChanged();
            }
            // Runs on a started Task, so the required-date check does not delay the Finish change.
            if (Type == TaskType.MOR && e.PropertyName == "Finish")
            {
                var updateTask = new System.Threading.Tasks.Task(() => UpdateExtendedRequiredDate());
                updateTask.Start();
            }
            // Operations and orders push Start to the child with the earliest start and Finish to
            // the child with the latest finish; an order reaches the resource level through its
            // operation. Nothing is pushed while _blockMovingChilds is set or the model's static
            // current state is not 0.
            if (Type != TaskType.Resource)
            {
                if (_blockMovingChilds || (int)Model.GantModel.staticCurrentState != 0)
                {
                    return;
                }
                if (e.PropertyName == "Start")
                {
                    _blockMovingChilds = true;
                    var firstChild = GetFirstResourceChild();
                    if (firstChild != null && Start != firstChild.Start)
                    {
                        firstChild.Start = Start;
                    }
                    _blockMovingChilds = false;
                }
                else if (e.PropertyName == "Finish")
                {
                    _blockMovingChilds = true;
                    var lastChild = GetLastResourceChild();
                    if (lastChild != null && Finish != lastChild.Finish)
                    {
                        lastChild.Finish = Finish;
                    }
                    _blockMovingChilds = false;
                }
                return;
            }
            // Resource tasks only: a Start change recomputes the phase times, an Effort change
            // rebalances setup, and a SetupEffort change updates Effort and writes setup back to
            // ExchangeData.
            if (e.PropertyName == "Start")
            {
                UpdateTimes(ChangeType.Start);
                return;
            }
            if (e.PropertyName == "Effort")
            {
                UpdateTimes(ChangeType.Duration);
                return;
            }
            if (e.PropertyName == "SetupEffort")
            {
                // Re-enters this handler with "Effort", so UpdateTimes(Duration) runs. Effort then
                // equals setup plus run, so setup keeps its value.
                Effort = SetupEffort + RunEffort;
                UpdateSetupTime();
            }
        }

        /// <summary>
        /// For an order, takes the operation with the earliest start and returns that operation's
        /// earliest resource; for an operation, its earliest child. Ties go to the first in list
        /// order. Other types, or no children, give null.
        /// </summary>
        internal TaskItem GetFirstResourceChild()
        {
            if (Type == TaskType.MOR)
            {
                if (Childs != null && Childs.Any())
                {
                    return (Childs.First(p => p.Start == Childs.Min(t => t.Start)) as TaskItem).GetFirstResourceChild();
                }
            }
            else if (Type == TaskType.Operation && Childs != null && Childs.Any())
            {
                return Childs.First(p => p.Start == Childs.Min(t => t.Start)) as TaskItem;
            }
            return null;
        }

        internal TaskItem GetLastResourceChild()
        {
            if (Type == TaskType.MOR)
            {
                if (Childs != null && Childs.Any())
                {
                    return (Childs.First(p => p.Finish == Childs.Max(t => t.Finish)) as TaskItem).GetLastResourceChild();
                }
            }
            else if (Type == TaskType.Operation && Childs != null && Childs.Any())
            {
                return Childs.First(p => p.Finish == Childs.Max(t => t.Finish)) as TaskItem;
            }
            return null;
        }

        /// <summary>
        /// Writes setup back to the resource record: as minutes when SetupEffort has a non-zero
        /// minutes component, otherwise as hours, rounded to two decimals. Example: 1h30m has 30 in
        /// its minutes part, giving 90 FixedMinutes; exactly 2h gives 2 FixedHours.
        /// </summary>
        private void UpdateSetupTime()
        {
            var resourceData = ExchangeData as ManufacturingOrderResources;
            if (resourceData == null)
            {
                return;
            }
            if (SetupEffort.Minutes > 0)
            {
                resourceData.SetupValue = Math.Round(SetupEffort.TotalMinutes, 2);
                resourceData.SetupRateType = RateType.FixedMinutes;
                return;
            }
            resourceData.SetupValue = Math.Round(SetupEffort.TotalHours, 2);
            resourceData.SetupRateType = RateType.FixedHours;
        }

        /// <summary>
        /// Start case: setup begins at Start, or at an earlier set MinStart. Queue ends at setup
        /// start, run begins after the setup effort, and stock ends after run effort plus stock
        /// duration. Example on a continuous schedule: Start 08:00, queue 1h, setup 30m, run 2h,
        /// stock 1h gives queue start 07:00, run start 08:30 and stock end 11:30.
        /// </summary>
        private void UpdateTimes(ChangeType ct)
        {
            switch (ct)
            {
                case ChangeType.Start:
                    DateTime setupStart = Start;
                    if (MinStart.HasValue && MinStart != DateTime.MinValue && MinStart != DateTime.MaxValue && MinStart < Start)
                    {
                        setupStart = MinStart.Value;
                    }
                    QueueStartTime = setupStart - QueueDuration;
                    // Schedule reads are locked on the schedule object; RunEndTime takes the same
                    // lock and is also read from thread-pool tasks.
                    lock (CurrentSchedule)
                    {
                        RunStartTime = CurrentSchedule.GetFinish(setupStart, SetupEffort);
                        StockEndTime = CurrentSchedule.GetFinish(RunStartTime, RunEffort) + StockDuration;
                    }
                    CalculateLabourReferences();
                    OnPropertyChanged("SetupCompleatedDateTime");
                    break;

                case ChangeType.Duration:
                    if (Effort < RunEffort)
                    {
                        // Writing Effort re-enters as a Duration change. Effort is now at least
                        // RunEffort, so the second pass recomputes setup and run start.
                        Effort = RunEffort + SetupEffort;
                        break;
                    }
                    SetupEffort = Effort - RunEffort;
                    lock (CurrentSchedule)
                    {
                        RunStartTime = CurrentSchedule.GetFinish(Start, SetupEffort);
                        StockEndTime = CurrentSchedule.GetFinish(RunStartTime, RunEffort) + StockDuration;
                    }
                    break;
            }
        }

        /// <summary>
        /// For an operation, true when every child is Labour, including when it has no children.
        /// For an order, true when every operation is like that. Other types give false.
        /// </summary>
        public bool IsAloneLabourOperation
        {
            get
            {
                if (Type == TaskType.Operation)
                {
                    return Childs.All(p => p.ResourceType == ResourceType.Labour);
                }
                if (Type == TaskType.MOR)
                {
                    return Childs.All(p => (p as TaskItem).IsAloneLabourOperation);
                }
                return false;
            }
        }

        /// <summary>
        /// Labour follows the machines: a start change on a non-Labour resource moves its Labour
        /// sisters and every child of predecessor operations that hold only Labour. Labour
        /// resources themselves pass nothing on.
        /// </summary>
        private void CalculateLabourReferences()
        {
            if (ResourceType == ResourceType.Labour)
            {
                return;
            }
            foreach (var labour in Sisters.Where(p => p.ResourceType == ResourceType.Labour))
            {
                labour.Start = Start;
            }
            foreach (var predecessor in Parent.Predecessors.Where(p => (p.TaskItem as TaskItem).IsAloneLabourOperation))
            {
                foreach (var child in (predecessor.TaskItem as TaskItem).Childs)
                {
                    child.Start = Start;
                }
            }
        }

        /// <summary>
        /// Resources hand the request to their operation. Start and Stock make each next operation
        /// recompute its incoming lags, Setup runs both Stock and Queue, and Queue rewrites this
        /// operation's predecessor links from CalculateOperationLagNew, touching only the values
        /// that differ.
        /// </summary>
        public void UpdateDependencyLag(ChangeType typeofChange)
        {
            if (Type == TaskType.Resource)
            {
                Parent.UpdateDependencyLag(typeofChange);
                return;
            }
            switch (typeofChange)
            {
                case ChangeType.Start:
                case ChangeType.Stock:
                    if (NextOperations != null)
                    {
                        foreach (var nextOperation in NextOperations)
                        {
                            nextOperation.UpdateDependencyLag(ChangeType.Queue);
                        }
                    }
                    break;

                case ChangeType.Setup:
                    UpdateDependencyLag(ChangeType.Stock);
                    UpdateDependencyLag(ChangeType.Queue);
                    break;

                case ChangeType.Queue:
                    if (Type == TaskType.Operation)
                    {
                        foreach (var lag in CalculateOperationLagNew())
                        {
                            if (lag.Item1.DependencyType != lag.Item3)
                            {
                                lag.Item1.DependencyType = lag.Item3;
                            }
                            if (lag.Item2 != lag.Item1.Lag)
                            {
                                lag.Item1.Lag = lag.Item2;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sister operations that list this operation among their predecessors; null for
        /// non-operations.
        /// </summary>
        public IEnumerable<IPFTaskItem> NextOperations
        {
            get
            {
                if (Type != TaskType.Operation)
                {
                    return null;
                }
                return Sisters.Where(p => p.Predecessors.Any(l => l.TaskItem == this));
            }
        }

        /// <summary>
        /// Only operations store the value. A resource reads and writes through to its parent, and
        /// other types read 0 and ignore writes. The notification raised is named
        /// "ResourceQuantity".
        /// </summary>
        public double OperationQuantity
        {
            get
            {
                if (Type == TaskType.Operation)
                {
                    return _operationQuantity;
                }
                if (Type == TaskType.Resource)
                {
                    return Parent.OperationQuantity;
                }
                return 0;
            }
            set
            {
                if (Type == TaskType.Operation)
                {
                    _operationQuantity = value;
                    OnPropertyChanged("ResourceQuantity");
                    return;
                }
                if (Type == TaskType.Resource)
                {
                    Parent.OperationQuantity = value;
                }
            }
        }

        private double _operationQuantity;

        private bool _Active;

        public bool Active
        {
            get
            {
                return _Active;
            }
            set
            {
                _Active = value;
                OnPropertyChanged("Active");
            }
        }

        private double _ReceiptedQuantity;

        public double ReceiptedQuantity
        {
            get
            {
                return _ReceiptedQuantity;
            }
            set
            {
                _ReceiptedQuantity = value;
                OnPropertyChanged("ReceiptedQuantity");
            }
        }

        /// <summary>
        /// Nullable on the outside, but null is stored as the open bound, so the getter never
        /// returns null. The same holds for the three limits below, with MaxValue for the maximums.
        /// </summary>
        public DateTime? MinStart
        {
            get
            {
                return _MinStart;
            }
            set
            {
                _MinStart = value ?? DateTime.MinValue;
                OnPropertyChanged("MinStart");
            }
        }

        public DateTime? MaxStart
        {
            get
            {
                return _MaxStart;
            }
            set
            {
                _MaxStart = value ?? DateTime.MaxValue;
                OnPropertyChanged("MaxStart");
            }
        }

        public DateTime? MinFinish
        {
            get
            {
                return _MinFinish;
            }
            set
            {
                _MinFinish = value ?? DateTime.MinValue;
                OnPropertyChanged("MinFinish");
            }
        }

        public DateTime? MaxFinish
        {
            get
            {
                return _MaxFinish;
            }
            set
            {
                _MaxFinish = value ?? DateTime.MaxValue;
                OnPropertyChanged("MaxFinish");
            }
        }

        /// <summary>
        /// The sister operation whose ID equals this operation's OverlayID; null for
        /// non-operations.
        /// </summary>
        public IPFTaskItem ParentOverlayedOperation
        {
            get
            {
                if (Type != TaskType.Operation)
                {
                    return null;
                }
                return Sisters.FirstOrDefault(p => p.ID == OverlayID);
            }
        }

        /// <summary>
        /// Sister operations whose OverlayID names this operation; empty for non-operations.
        /// </summary>
        public IEnumerable<IPFTaskItem> OverlayOpetration
        {
            get
            {
                if (Type != TaskType.Operation)
                {
                    return new IPFTaskItem[0];
                }
                return Sisters.Where(p => ID == p.OverlayID);
            }
        }

        /// <summary>
        /// Prefers the first operation overlaid on this one. Otherwise it takes the successor with
        /// the lowest Sequence above this one.
        /// </summary>
        public IPFTaskItem NextOperation
        {
            get
            {
                if (Type != TaskType.Operation && Type != TaskType.Milestone)
                {
                    return null;
                }
                if (!OverlayOpetration.Any())
                {
                    return NextOperations.Where(p => p.Sequence > Sequence).OrderBy(p => p.Sequence).FirstOrDefault();
                }
                return OverlayOpetration.First();
            }
        }

        /// <summary>
        /// Predecessor operations as an array; null for non-operations.
        /// </summary>
        private IPFTaskItem[] PreviouseOperations
        {
            get
            {
                if (Type != TaskType.Operation)
                {
                    return null;
                }
                return Predecessors.Select(p => p.TaskItem as IPFTaskItem).ToArray();
            }
        }

        /// <summary>
        /// Tool-managed tasks use the group's shared Schedule. Others use the first assigned
        /// resource's schedule, or continuous time when nothing is assigned.
        /// </summary>
        public Schedule CurrentSchedule
        {
            get
            {
                if (ToolManagmentAffected)
                {
                    return Schedule;
                }
                if (!Assignments.Any())
                {
                    return Schedule.Continuous;
                }
                return ((Assignments.First() as AssigmentItem).ResourceItem as Resource).Schedule;
            }
        }

        /// <summary>
        /// Operations pass themselves to OverlappingManager and resources pass their operation;
        /// other types return RunStartTime.
        /// </summary>
        public DateTime GetOverlapedStartTime(double Quantity)
        {
            switch (Type)
            {
                case TaskType.Operation:
                    return OverlappingManager.GetOverlapedStartTime(this, Quantity);

                case TaskType.Resource:
                    return OverlappingManager.GetOverlapedStartTime(Parent as TaskItem, Quantity);

                default:
                    return RunStartTime;
            }
        }

        /// <summary>
        /// Latest stock end among an operation's children, or Start when there are none.
        /// </summary>
        public DateTime OperationMaxStockEndTime
        {
            get
            {
                if (Type != TaskType.Operation || Childs == null || !Childs.Any())
                {
                    return Start;
                }
                return Childs.Max(p => p.StockEndTime);
            }
        }

        /// <summary>
        /// Measured from Start over the full Effort, which includes setup, so it marks the end of
        /// the run phase.
        /// </summary>
        public DateTime RunEndTime
        {
            get
            {
                lock (CurrentSchedule)
                {
                    return CurrentSchedule.GetFinish(Start, Effort);
                }
            }
        }

        public DateTime OperationMaxRunEndTime
        {
            get
            {
                if (Childs == null || !Childs.Any())
                {
                    return Start;
                }
                return Childs.Max(p => p.RunEndTime);
            }
        }

        /// <summary>
        /// Time between the latest child run end and the latest child stock end, never negative.
        /// Example: latest run end 12:00 and latest stock end 13:30 give 1h30m.
        /// </summary>
        public TimeSpan OperationStockDuration
        {
            get
            {
                if (Type != TaskType.Operation)
                {
                    return TimeSpan.Zero;
                }
                var stockDuration = OperationMaxStockEndTime - OperationMaxRunEndTime;
                if (stockDuration < TimeSpan.Zero)
                {
                    return TimeSpan.Zero;
                }
                return stockDuration;
            }
        }

        /// <summary>
        /// For resources, Start advanced to the next working moment of the schedule; other types
        /// return Start.
        /// </summary>
        public DateTime OrginalStartTime
        {
            get
            {
                if (Type == TaskType.Resource)
                {
                    return CurrentSchedule.GetNextWorkTime(Start);
                }
                return Start;
            }
        }

        public TimeSpan QueueCompleatedDuration { get; set; }

        /// <summary>
        /// Queue start plus completed queue time, or RunStartTime once the completed time exceeds
        /// the queue duration. The setter discards values because the property is derived.
        /// </summary>
        public DateTime QueueCompleatedDateTime
        {
            get
            {
                if (QueueCompleatedDuration > QueueDuration)
                {
                    return RunStartTime;
                }
                return QueueStartTime + QueueCompleatedDuration;
            }
            set
            {
            }
        }

        public TimeSpan RunCompleatedEffort { get; set; }

        /// <summary>
        /// RunStartTime when nothing is completed, RunEndTime when completion exceeds run effort,
        /// otherwise run start advanced by the completed effort on the schedule.
        /// </summary>
        public DateTime RunCompleatedDateTime
        {
            get
            {
                if (RunCompleatedEffort > RunEffort)
                {
                    return RunEndTime;
                }
                if (RunCompleatedEffort == TimeSpan.Zero)
                {
                    return RunStartTime;
                }
                return CurrentSchedule.GetFinish(RunStartTime, RunCompleatedEffort);
            }
            set
            {
            }
        }

        public TimeSpan SetupCompleatedEffort { get; set; }

        /// <summary>
        /// Measured from Start on the schedule: zero completion gives Start, and completion above
        /// RunEffort gives RunEndTime.
        /// </summary>
        public DateTime SetupCompleatedDateTime
        {
            get
            {
                if (SetupCompleatedEffort > RunEffort)
                {
                    return RunEndTime;
                }
                if (SetupCompleatedEffort == TimeSpan.Zero)
                {
                    return Start;
                }
                return CurrentSchedule.GetFinish(Start, SetupCompleatedEffort);
            }
            set
            {
            }
        }

        public TimeSpan StockCompleatedDuration { get; set; }

        public DateTime StockCompleatedDateTime
        {
            get
            {
                if (StockCompleatedDuration > StockDuration)
                {
                    return RunStartTime;
                }
                return RunEndTime + StockCompleatedDuration;
            }
            set
            {
            }
        }

        public IEnumerable<IPFTaskItem> SistersExcludedMe
        {
            get
            {
                if (Sisters == null)
                {
                    return null;
                }
                return Sisters.Where(p => p != this);
            }
        }

        /// <summary>
        /// Earliest working start among an operation's children; Min throws when the operation has
        /// no children.
        /// </summary>
        public DateTime MinStatOriginalDate
        {
            get
            {
                if (Type == TaskType.Operation)
                {
                    return Childs.Min(p => p.OrginalStartTime);
                }
                return Start;
            }
        }

        /// <summary>
        /// Earliest queue start among children, ignoring unset MinValue ones; Start when none is
        /// set.
        /// </summary>
        public DateTime OperationMinQueueStartTime
        {
            get
            {
                if (Type != TaskType.Operation || Childs == null || !Childs.Any(p => p.QueueStartTime > DateTime.MinValue))
                {
                    return Start;
                }
                return Childs.Where(t => t.QueueStartTime > DateTime.MinValue).Min(p => p.QueueStartTime);
            }
        }

        /// <summary>
        /// How far the earliest child queue start lies before the earliest working child start.
        /// Example: a child starting 08:00 with a 1h queue gives 07:00; with an earliest working
        /// start of 08:00 the result is 1h.
        /// </summary>
        public TimeSpan OperationQueueDuration
        {
            get
            {
                if (Type != TaskType.Operation || Childs == null || !Childs.Any())
                {
                    return TimeSpan.Zero;
                }
                var minQueueStart = Childs.Min(p => p.Start - p.QueueDuration);
                if (MinStatOriginalDate <= minQueueStart)
                {
                    return TimeSpan.Zero;
                }
                return MinStatOriginalDate - minQueueStart;
            }
        }

        /// <summary>
        /// One (predecessor, lag, dependency type) entry per predecessor. Normal, Parallel and
        /// Sequential use FinishStart with a lag of predecessor stock plus this operation's queue;
        /// for example, 30m stock and 1h queue give 1h30m. FirstFinished binds only predecessors
        /// with the earliest finish. Overlay binds all predecessors StartStart when OverlayValue is
        /// zero. Otherwise only the predecessor with the earliest overlapped start is bound.
        /// </summary>
        public List<Tuple<IPredecessorItem, TimeSpan, DependencyType>> CalculateOperationLagNew()
        {
            var lags = new List<Tuple<IPredecessorItem, TimeSpan, DependencyType>>();
            if (Type != TaskType.Operation)
            {
                return lags;
            }
            switch (RelationType)
            {
                case RelationType.Normal:
                case RelationType.Parallel:
                case RelationType.Sequential:
                    foreach (var predecessor in Predecessors)
                    {
                        lags.Add(Tuple.Create(predecessor, (predecessor.TaskItem as TaskItem).OperationStockDuration + OperationQueueDuration, DependencyType.FinishStart));
                    }
                    break;

                case RelationType.FirstFinished:
                    var firstFinish = Predecessors.Min(p => (p.TaskItem as IPFTaskItem).Finish);
                    foreach (var predecessor in Predecessors)
                    {
                        // Predecessors finishing later than the earliest one keep the same lag but
                        // get the unbound type.
                        var dependencyType = firstFinish == (predecessor.TaskItem as IPFTaskItem).Finish ? DependencyType.FinishStart : UnboundDependencyType;
                        lags.Add(Tuple.Create(predecessor, (predecessor.TaskItem as TaskItem).OperationStockDuration + OperationQueueDuration, dependencyType));
                    }
                    break;

                case RelationType.Overlay:
                    if (OverlayValue == 0)
                    {
                        foreach (var predecessor in Predecessors)
                        {
                            lags.Add(Tuple.Create(predecessor, (predecessor.TaskItem as TaskItem).OperationStockDuration + OperationQueueDuration, DependencyType.StartStart));
                        }
                    }
                    else
                    {
                        var earliest = Predecessors
                            .Select(p => new { Predacessor = p, Date = (p.TaskItem as IPFTaskItem).GetOverlapedStartTime(OverlayValue) })
                            .OrderBy(p => p.Date)
                            .FirstOrDefault();
                        foreach (var predecessor in Predecessors)
                        {
                            var predecessorOperation = predecessor.TaskItem as TaskItem;
                            if (earliest.Predacessor == predecessor && predecessorOperation.Childs.Any() && earliest.Date != Date.MinValue)
                            {
                                // Lag is measured from the predecessor's earliest child start.
                                // Example: an overlapped start of 10:00 against a first child
                                // start of 08:00 gives 2h StartStart.
                                lags.Add(Tuple.Create(predecessor, earliest.Date - predecessorOperation.Childs.Min(p => p.Start), DependencyType.StartStart));
                            }
                            else
                            {
                                lags.Add(Tuple.Create(predecessor, TimeSpan.Zero, UnboundDependencyType));
                            }
                        }
                    }
                    break;
            }
            return lags;
        }

        /// <summary>
        /// Both setters write the same field. This explicit implementation copies the incoming
        /// sequence into a new list, while the public setter stores the given list as it is.
        /// </summary>
        IEnumerable<IPredecessorItem> ITaskItem.Predecessors
        {
            get
            {
                return _predecessors;
            }
            set
            {
                _predecessors = value.ToList();
                OnPropertyChanged("Predecessors");
            }
        }

        /// <summary>
        /// Uses the task's own RunRate, RunValue, cycle settings and NumberOfResources.
        /// </summary>
        public TimeSpan ComputeRunTimeSpan()
        {
            return ComputeRunTimeSpan(QuantityPerResource);
        }

        public TimeSpan ComputeRunTimeSpan(double Quantity)
        {
            return ComputeTimeSpan(RunRate, RunValue, Quantity, HasCycles, CycleCap, NumberOfResources);
        }

        /// <summary>
        /// With cycles, pieces per resource are grouped into whole cycles and only fixed rates
        /// count per cycle. Without cycles, fixed rates ignore quantity, per-piece rates multiply
        /// by pieces per resource, and pieces-per rates divide. A zero cycle capacity or zero
        /// pieces-per value gives zero, as do unknown rates. Example: 120 pieces, 2 resources, 30
        /// PiecesPerHour gives 120 / 2 / 30 × 3600 = 7200 s = 2h.
        /// </summary>
        public static TimeSpan ComputeTimeSpan(RateType rateType, double timeValue, double resQty, bool hasCycles, double cycleCapacity, int numberOfRsc)
        {
            if (hasCycles)
            {
                if (cycleCapacity == 0)
                {
                    return TimeSpan.Zero;
                }
                // Example: 100 pieces, 2 resources, capacity 15 gives ceiling(3.33) = 4 cycles; at
                // 10 FixedMinutes that is 40 minutes.
                double cycles = Math.Ceiling(resQty / numberOfRsc / cycleCapacity);
                switch (rateType)
                {
                    case RateType.FixedSeconds:
                        return TimeSpan.FromSeconds(cycles * timeValue);

                    case RateType.FixedMinutes:
                        return TimeSpan.FromSeconds(cycles * timeValue * 60);

                    case RateType.FixedHours:
                        return TimeSpan.FromSeconds(cycles * timeValue * 3600);

                    default:
                        return TimeSpan.Zero;
                }
            }
            switch (rateType)
            {
                case RateType.FixedSeconds:
                    return TimeSpan.FromSeconds(timeValue);

                case RateType.FixedMinutes:
                    return TimeSpan.FromSeconds(timeValue * 60);

                case RateType.FixedHours:
                    return TimeSpan.FromSeconds(timeValue * 3600);

                case RateType.SecondsPerPiece:
                    return TimeSpan.FromSeconds(timeValue * resQty / numberOfRsc);

                case RateType.MinutesPerPiece:
                    return TimeSpan.FromSeconds(timeValue * resQty * 60 / numberOfRsc);

                case RateType.HoursPerPiece:
                    return TimeSpan.FromSeconds(timeValue * resQty * 3600 / numberOfRsc);

                case RateType.PiecesPerSecond:
                    if (timeValue == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds(resQty / numberOfRsc / timeValue);

                case RateType.PiecesPerMinute:
                    if (timeValue == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds(resQty / numberOfRsc / timeValue * 60);

                case RateType.PiecesPerHour:
                    if (timeValue == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds(resQty / numberOfRsc / timeValue * 3600);

                default:
                    return TimeSpan.Zero;
            }
        }

        /// <summary>
        /// Same formula as the overload above, with rate, value, cycle settings and resource count
        /// read from a ManufacturingOrderResources record.
        /// </summary>
        public static TimeSpan ComputeRunTimeSpan(ManufacturingOrderResources res, double resQty)
        {
            if (res.HasCycles)
            {
                if (res.CycleCapacity == 0)
                {
                    return TimeSpan.Zero;
                }
                double cycles = Math.Ceiling(resQty / res.NumberOfResources / res.CycleCapacity);
                switch (res.RunRateType)
                {
                    case RateType.FixedSeconds:
                        return TimeSpan.FromSeconds(cycles * res.RunValue);

                    case RateType.FixedMinutes:
                        return TimeSpan.FromSeconds(cycles * res.RunValue * 60);

                    case RateType.FixedHours:
                        return TimeSpan.FromSeconds(cycles * res.RunValue * 3600);

                    default:
                        return TimeSpan.Zero;
                }
            }
            switch (res.RunRateType)
            {
                case RateType.FixedSeconds:
                    return TimeSpan.FromSeconds(res.RunValue);

                case RateType.FixedMinutes:
                    return TimeSpan.FromSeconds(res.RunValue * 60);

                case RateType.FixedHours:
                    return TimeSpan.FromSeconds(res.RunValue * 3600);

                case RateType.SecondsPerPiece:
                    return TimeSpan.FromSeconds(res.RunValue * resQty / res.NumberOfResources);

                case RateType.MinutesPerPiece:
                    return TimeSpan.FromSeconds(res.RunValue * resQty * 60 / res.NumberOfResources);

                case RateType.HoursPerPiece:
                    return TimeSpan.FromSeconds(res.RunValue * resQty * 3600 / res.NumberOfResources);

                case RateType.PiecesPerSecond:
                    if (res.RunValue == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds(resQty / res.NumberOfResources / res.RunValue);

                case RateType.PiecesPerMinute:
                    if (res.RunValue == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds(resQty / res.NumberOfResources / res.RunValue * 60);

                case RateType.PiecesPerHour:
                    if (res.RunValue == 0)
                    {
                        return TimeSpan.Zero;
                    }
                    return TimeSpan.FromSeconds(resQty / res.NumberOfResources / res.RunValue * 3600);

                default:
                    return TimeSpan.Zero;
            }
        }

        public BaseCommand Reschedule { get; set; }

        public int LineNum { get; internal set; }

        /// <summary>
        /// Fixed rates only; every per-piece or pieces-per rate gives zero. It is used for setup,
        /// queue and stock values.
        /// </summary>
        public static TimeSpan ComputeTimeSpan(RateType rateType, double value)
        {
            switch (rateType)
            {
                case RateType.FixedSeconds:
                    return TimeSpan.FromSeconds(value);

                case RateType.FixedMinutes:
                    return TimeSpan.FromMinutes(value);

                case RateType.FixedHours:
                    return TimeSpan.FromHours(value);

                default:
                    return TimeSpan.Zero;
            }
        }

        internal void Move(DateTime date)
        {
        }

        /// <summary>
        /// Only Scheduling and ReadyToNormalize allow moving. It throws when exchangeData is not
        /// ManufacturingOrderResources.
        /// </summary>
        private static bool IsMovableStatus(object exchangeData)
        {
            var status = (exchangeData as ManufacturingOrderResources).Status;
            return status == TaskStatus.Scheduling || status == TaskStatus.ReadyToNormalize;
        }

        /// <summary>
        /// A resource can move unless it is historical, frozen or locked with its order, or its
        /// status, or any tool-group member's status, forbids it. Parents can move only if every
        /// child can. The result is also written to CanEditSetupEffort, so each call updates the UI
        /// binding.
        /// </summary>
        public bool CanMove(ProcessForceDragRole typeOfMove = ProcessForceDragRole.UpdateStart)
        {
            bool canMove = true;
            if (Type == TaskType.Resource)
            {
                if (HistoricalData)
                {
                    canMove = false;
                }
                if (canMove && (Freeze || LockWholeMO))
                {
                    canMove = false;
                }
                if (canMove && RelatedTools == null)
                {
                    canMove = IsMovableStatus(ExchangeData);
                }
                else if (canMove)
                {
                    canMove = RelatedTools.All(p => IsMovableStatus(p.ExchangeData));
                }
                // Labour resources always count as movable, overriding every check above.
                if (ResourceType == ResourceType.Labour)
                {
                    canMove = true;
                }
            }
            else
            {
                canMove = !Childs.Any(p => !p.CanMove(typeOfMove));
            }
            CanEditSetupEffort = canMove;
            return canMove;
        }

        /// <summary>
        /// Rolls times up after a resource changes. The operation takes the earliest queue start
        /// and latest stock end among its resources, and the order takes them from its operations.
        /// It returns early for non-resources and for trees without an operation or an order.
        /// </summary>
        public void UpdateQueueAndStockTimes()
        {
            if (Type != TaskType.Resource || Parent == null)
            {
                return;
            }
            var operation = Parent as TaskItem;
            if (operation.Parent == null)
            {
                return;
            }
            var order = operation.Parent as TaskItem;

            // Aggregate keeps the sister with the smaller queue start, the first one on ties.
            // Without sisters the resource itself is used.
            IPFTaskItem resource = (Sisters == null || Sisters.Count == 0)
                ? this
                : Sisters.Aggregate((e1, e2) => e1.QueueStartTime < e2.QueueStartTime ? e1 : e2);
            if (resource != null)
            {
                operation.QueueStartTime = resource.QueueStartTime;
            }
            resource = (Sisters == null || Sisters.Count == 0)
                ? this
                : Sisters.Aggregate((e1, e2) => e1.StockEndTime > e2.StockEndTime ? e1 : e2);
            if (resource != null)
            {
                operation.StockEndTime = resource.StockEndTime;
            }

            IPFTaskItem operationItem = (operation.Sisters == null || operation.Sisters.Count == 0)
                ? operation
                : operation.Sisters.Aggregate((e1, e2) => e1.QueueStartTime < e2.QueueStartTime ? e1 : e2);
            if (operationItem != null)
            {
                order.QueueStartTime = operationItem.QueueStartTime;
            }
            operationItem = (operation.Sisters == null || operation.Sisters.Count == 0)
                ? operation
                : operation.Sisters.Aggregate((e1, e2) => e1.StockEndTime > e2.StockEndTime ? e1 : e2);
            if (operationItem != null)
            {
                order.StockEndTime = operationItem.StockEndTime;
            }
        }

        /// <summary>
        /// Whole hours truncated toward zero plus the minutes component. Example: 27h05m gives "27h
        /// 5m".
        /// </summary>
        private static string FormatHoursAndMinutes(TimeSpan span)
        {
            return string.Format("{0}h {1}m", Convert.ToInt32(span.TotalHours > 0 ? Math.Floor(span.TotalHours) : Math.Ceiling(span.TotalHours)), span.Minutes);
        }

        internal void RefreschAdditionalTaskData()
        {
            var resourceData = ExchangeData as ManufacturingOrderResources;
            if (resourceData == null || resourceData.AdditionalTaskData == null)
            {
                return;
            }
            foreach (AdditionalTaskDataElem element in resourceData.AdditionalTaskData)
            {
                // Example: "@Dyn.#OprStart" becomes "#OprStart", which is filled with the
                // operation's start.
                string field = element.Field.Replace("@Dyn.", "");
                switch (field)
                {
                    case "#OprStart":
                        element.Value = Parent.Start.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#OprEnd":
                        element.Value = Parent.Finish.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#OprDur":
                        element.Value = FormatHoursAndMinutes(Parent.Finish - Parent.Start);
                        break;

                    case "#RscStartSet":
                        element.Value = Start.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscStartSto":
                        element.Value = Finish.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscStartRun":
                        element.Value = RunStartTime.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscStartQue":
                        element.Value = QueueStartTime.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscEndSet":
                        element.Value = (Start + SetupEffort).ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscEndSto":
                        element.Value = StockEndTime.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscEndRun":
                        element.Value = RunEndTime.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscEndQue":
                        element.Value = Start.ToString(DateConverter.DateTimePikcerFormat);
                        break;

                    case "#RscRunDuration":
                        element.Value = FormatHoursAndMinutes(RunEffort);
                        break;

                    case "#RscSetDuration":
                        element.Value = FormatHoursAndMinutes(SetupEffort);
                        break;
                }
            }
        }

        private RateType _RunRate;

        /// <summary>
        /// RunRate and RunValue notify, so the handler recomputes run effort when
        /// UpdateTieSpanAfterQtyChanging is on.
        /// </summary>
        public RateType RunRate
        {
            get
            {
                return _RunRate;
            }
            set
            {
                _RunRate = value;
                OnPropertyChanged("RunRate");
            }
        }

        /// <summary>
        /// HasCycles and CycleCap do not notify, so setting one of them alone does not recompute
        /// run effort, although the handler lists them.
        /// </summary>
        private bool _HasCycles;

        public bool HasCycles
        {
            get
            {
                return _HasCycles;
            }
            set
            {
                _HasCycles = value;
            }
        }

        private double _CycleCap;

        public double CycleCap
        {
            get
            {
                return _CycleCap;
            }
            set
            {
                _CycleCap = value;
            }
        }

        private double _RunValue;

        public double RunValue
        {
            get
            {
                return _RunValue;
            }
            set
            {
                _RunValue = value;
                OnPropertyChanged("RunValue");
            }
        }

        /// <summary>
        /// Divides per-piece run time in ComputeRunTimeSpan; defaults to 1.
        /// </summary>
        public int NumberOfResources
        {
            get
            {
                return _NumberOfResources;
            }
            set
            {
                _NumberOfResources = value;
                OnPropertyChanged("NumberOfResources");
            }
        }

        private bool _UpdateTieSpanAfterQtyChanging;

        /// <summary>
        /// Gates OnQtyChanged. When false, quantity and rate changes leave RunEffort and Effort
        /// untouched.
        /// </summary>
        public bool UpdateTieSpanAfterQtyChanging
        {
            get
            {
                return _UpdateTieSpanAfterQtyChanging;
            }
            set
            {
                _UpdateTieSpanAfterQtyChanging = value;
            }
        }

        /// <summary>
        /// Earliest start of the next operations, or Finish when there are none; resources ask
        /// their operation.
        /// </summary>
        public DateTime NextOperationMinStart
        {
            get
            {
                if (Type == TaskType.Resource)
                {
                    return (Parent as TaskItem).NextOperationMinStart;
                }
                if (NextOperations == null || !NextOperations.Any())
                {
                    return Finish;
                }
                return NextOperations.Min(p => p.Start);
            }
        }

        /// <summary>
        /// Latest finish of the predecessor operations, or Start when there are none; resources ask
        /// their operation.
        /// </summary>
        public DateTime LastPreviousOperationFinish
        {
            get
            {
                if (Type == TaskType.Resource)
                {
                    return (Parent as TaskItem).LastPreviousOperationFinish;
                }
                if (PreviouseOperations == null || !PreviouseOperations.Any())
                {
                    return Start;
                }
                return PreviouseOperations.Max(p => p.Finish);
            }
        }

        private bool _HistoricalData;

        public bool HistoricalData
        {
            get
            {
                return _HistoricalData;
            }
            set
            {
                _HistoricalData = value;
                OnPropertyChanged("HistoricalData");
            }
        }

        public string Remarks { get; set; }

        public BaseCommand LockMO { get; set; }

        public BaseCommand GoToRectangle { get; set; }

        public BaseCommand GoToAllocation { get; set; }

        public BaseCommand ShowOnResourceChart { get; set; }

        public BaseCommand MoveTask { get; set; }

        public BaseCommand DivideTask { get; set; }

        public BaseCommand AlternateTask { get; set; }

        private bool _Changed;

        /// <summary>
        /// Only true is announced. Resetting to false raises no PropertyChanged, so parents are not
        /// marked again.
        /// </summary>
        public bool Changed
        {
            get
            {
                return _Changed;
            }
            set
            {
                _Changed = value;
                if (_Changed)
                {
                    OnPropertyChanged("Changed");
                }
            }
        }

        /// <summary>
        /// Display number: the order's Content, "Code(Sequence)" for operations such as "A(2)", or
        /// the resource Code; empty for other types.
        /// </summary>
        public string Number
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return Content.ToString();

                    case TaskType.Operation:
                        return string.Format("{0}({1})", Code, Sequence);

                    case TaskType.Resource:
                        return Code.ToString();

                    default:
                        return string.Empty;
                }
            }
        }

        private bool _IsRelatedWithSelection;

        public bool IsRelatedWithSelection
        {
            get
            {
                return _IsRelatedWithSelection;
            }
            set
            {
                _IsRelatedWithSelection = value;
                OnPropertyChanged("IsRelatedWithSelection");
            }
        }

        private bool _IsSelected;

        public bool IsSelected
        {
            get
            {
                return _IsSelected;
            }
            set
            {
                if (_IsSelected != value)
                {
                    _IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        private bool _ExceededRequiredDate;

        public bool ExceededRequiredDate
        {
            get
            {
                return _ExceededRequiredDate;
            }
            set
            {
                if (_ExceededRequiredDate != value)
                {
                    _ExceededRequiredDate = value;
                    OnPropertyChanged("ExceededRequiredDate");
                }
            }
        }

        private bool _hasShortage;

        public bool HasShortage
        {
            get
            {
                return _hasShortage;
            }
            set
            {
                _hasShortage = value;
                OnPropertyChanged("HasShortage");
            }
        }

        private DateTime _finish;

        /// <summary>
        /// Finish and Start notify only on real changes, so writing the same value does not reach
        /// the PropertyChanged handler.
        /// </summary>
        public DateTime Finish
        {
            get
            {
                return _finish;
            }
            set
            {
                if (_finish != value)
                {
                    _finish = value;
                    OnPropertyChanged("Finish");
                }
            }
        }

        public bool hasAdvancedReations { get; set; }

        public RelationType AdvancedRelationType { get; set; }

        public int Position { get; set; }

        public IList<IAssignmentItem> Assignments
        {
            get
            {
                return _assigments;
            }
            set
            {
                _assigments = value;
                OnPropertyChanged("Assignments");
            }
        }

        public IList<IPredecessorItem> Predecessors
        {
            get
            {
                return _predecessors;
            }
            set
            {
                _predecessors = value;
                OnPropertyChanged("Predecessors");
            }
        }

        public Schedule Schedule
        {
            get
            {
                return _schedule;
            }
            set
            {
                _schedule = value;
                OnPropertyChanged("Schedule");
            }
        }

        private int _indentation;

        public int Indentation
        {
            get
            {
                return _indentation;
            }
            set
            {
                _indentation = value;
                OnPropertyChanged("Indentation");
            }
        }

        private object _content;

        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                OnPropertyChanged("Content");
            }
        }

        private TaskType _type;

        public TaskType Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                OnPropertyChanged("Type");
            }
        }

        private bool _isMilestone;

        public bool IsMilestone
        {
            get
            {
                return _isMilestone;
            }
            set
            {
                if (_isMilestone != value)
                {
                    _isMilestone = value;
                    OnPropertyChanged("IsMilestone");
                }
            }
        }

        /// <summary>
        /// Re-entry guard held by TaskItem_PropertyChanged while a start or finish is forwarded to
        /// a child.
        /// </summary>
        public bool _blockMovingChilds;

        /// <summary>
        /// Operations read the relation type from ExchangeData, which must implement
        /// IOperationTask; every other type reports Normal.
        /// </summary>
        public RelationType RelationType
        {
            get
            {
                if (Type == TaskType.Operation)
                {
                    return (ExchangeData as IOperationTask).RelationType;
                }
                return RelationType.Normal;
            }
        }

        private DateTime _reqDate;

        public DateTime RequiredDate
        {
            get
            {
                return _reqDate;
            }
            set
            {
                _reqDate = value;
                OnPropertyChanged("RequiredDate");
            }
        }

        /// <summary>
        /// Order-level values come from the root. A MOR reads its own data, a MaintenanceOrder
        /// returns a fixed value (for this date, start plus effort), and every other type asks
        /// Parent recursively. The properties below follow the same pattern.
        /// </summary>
        public DateTime ManufacturingOrderReqDate
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return RequiredDate;

                    case TaskType.MaintenanceOrder:
                        return Start.Add(Effort);

                    default:
                        return Parent.ManufacturingOrderReqDate;
                }
            }
        }

        public string ManufacturingOrderDocNumber
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return Content.ToString();

                    case TaskType.MaintenanceOrder:
                        return string.Empty;

                    default:
                        return Parent.ManufacturingOrderDocNumber;
                }
            }
        }

        public int ManufacturingOrderDocEntry
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ID;

                    case TaskType.MaintenanceOrder:
                        return 0;

                    default:
                        return Parent.ManufacturingOrderDocEntry;
                }
            }
        }

        public string ManufacturingItemCode
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ItemCode;

                    case TaskType.MaintenanceOrder:
                        return string.Empty;

                    default:
                        return Parent.ManufacturingItemCode;
                }
            }
        }

        public string ItemCode
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ((ManufacturingOrder)ExchangeData).ItemCode;

                    case TaskType.MaintenanceOrder:
                        return string.Empty;

                    default:
                        return Parent.ItemCode;
                }
            }
        }

        /// <summary>
        /// Root of the tree, reached by walking Parent.
        /// </summary>
        public IPFTaskItem MorTask
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return this;

                    case TaskType.MaintenanceOrder:
                        return this;

                    default:
                        return Parent.MorTask;
                }
            }
        }

        public string RtgCode
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ((ManufacturingOrder)ExchangeData).RtgCode;

                    case TaskType.MaintenanceOrder:
                        return string.Empty;

                    default:
                        return Parent.RtgCode;
                }
            }
        }

        public double HeaderQuantity
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ((ManufacturingOrder)ExchangeData).Quantity;

                    case TaskType.MaintenanceOrder:
                        return 0;

                    default:
                        return Parent.HeaderQuantity;
                }
            }
        }

        public double HeaderActualQuantity
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ((ManufacturingOrder)ExchangeData).ActualQty;

                    case TaskType.MaintenanceOrder:
                        return 0;

                    default:
                        return Parent.HeaderActualQuantity;
                }
            }
        }

        public string RevisionCode
        {
            get
            {
                switch (Type)
                {
                    case TaskType.MOR:
                        return ((ManufacturingOrder)ExchangeData).RevisionCode;

                    case TaskType.MaintenanceOrder:
                        return string.Empty;

                    default:
                        return Parent.RevisionCode;
                }
            }
        }

        private DateTime _start;

        public DateTime Start
        {
            get
            {
                return _start;
            }
            set
            {
                if (_start != value)
                {
                    _start = value;
                    OnPropertyChanged("Start");
                }
            }
        }

        public TimeSpan CompletedEffort
        {
            get
            {
                return TimeSpan.Zero;
            }
            set
            {
            }
        }

        /// <summary>
        /// For resources, a real change runs UpdateTimes(Duration) through the PropertyChanged
        /// handler.
        /// </summary>
        public TimeSpan Effort
        {
            get
            {
                return _effort;
            }
            set
            {
                if (_effort != value)
                {
                    _effort = value;
                    OnPropertyChanged("Effort");
                }
            }
        }

        private TimeSpan _duration;

        public TimeSpan Duration
        {
            get
            {
                return _duration;
            }
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged("Duration");
                }
            }
        }

        private bool _AffectsOvrOperatons;

        public bool AffectsOverrideOperation
        {
            get
            {
                return _AffectsOvrOperatons;
            }
            set
            {
                _AffectsOvrOperatons = value;
                OnPropertyChanged("AffectsOverrideOperation");
            }
        }

        private Presentation.Presentation _PResentation;

        public Presentation.Presentation Presentation
        {
            get
            {
                return _PResentation;
            }
            set
            {
                _PResentation = value;
                OnPropertyChanged("Presentation");
            }
        }

        private object _ExchangeData;

        public object ExchangeData
        {
            get
            {
                return _ExchangeData;
            }
            set
            {
                _ExchangeData = value;
                OnPropertyChanged("ExchangeData");
            }
        }

        private double _QuantityPerResource;

        public double QuantityPerResource
        {
            get
            {
                return _QuantityPerResource;
            }
            set
            {
                _QuantityPerResource = value;
                OnPropertyChanged("QuantityPerResource");
            }
        }

        private IPFTaskItem _Parent;

        public IPFTaskItem Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                _Parent = value;
                OnPropertyChanged("Parent");
            }
        }

        private double _Ratio;

        public double Ratio
        {
            get
            {
                return _Ratio;
            }
            set
            {
                _Ratio = value;
                OnPropertyChanged("Ratio");
            }
        }

        private RateType _Rate;

        public RateType Rate
        {
            get
            {
                return _Rate;
            }
            set
            {
                _Rate = value;
                OnPropertyChanged("Rate");
            }
        }

        private TimeSpan _SetupEffort;

        public TimeSpan SetupEffort
        {
            get
            {
                return _SetupEffort;
            }
            set
            {
                if (_SetupEffort != value)
                {
                    _SetupEffort = value;
                    OnPropertyChanged("SetupEffort");
                }
            }
        }

        /// <summary>
        /// A new list on each read holding the statuses offered for an order.
        /// </summary>
        public List<ManufacturingOrderStatus> ManufacturingOrderStatuses
        {
            get
            {
                return new List<ManufacturingOrderStatus>() { ManufacturingOrderStatus.Started, ManufacturingOrderStatus.Released, ManufacturingOrderStatus.Scheduled };
            }
        }

        public bool ManufacturingOrderStatusisEditable
        {
            get
            {
                return _ManufacturingOrderStatusisEditable;
            }
            set
            {
                _ManufacturingOrderStatusisEditable = value;
                OnPropertyChanged("ManufacturingOrderStatusisEditable");
            }
        }

        private ManufacturingOrderStatus _ManufacturingOrderStatus;

        public ManufacturingOrderStatus ManufacturingOrderStatus
        {
            get
            {
                return _ManufacturingOrderStatus;
            }
            set
            {
                _ManufacturingOrderStatus = value;
                OnPropertyChanged("ManufacturingOrderStatus");
            }
        }

        private int _ManufacturingOrderPriority;

        public int ManufacturingOrderPriority
        {
            get
            {
                return _ManufacturingOrderPriority;
            }
            set
            {
                _ManufacturingOrderPriority = value;
                OnPropertyChanged("ManufacturingOrderPriority");
            }
        }

        public bool ManufacturingOrderPriorityEditable
        {
            get
            {
                return Type == TaskType.MOR;
            }
        }

        public int Sequence { get; set; }

        private List<IPFTaskItem> _Childs;

        public List<IPFTaskItem> Childs
        {
            get
            {
                return _Childs;
            }
            set
            {
                _Childs = value;
                OnPropertyChanged("Childs");
            }
        }

        private bool _Locked;

        public bool Locked
        {
            get
            {
                return _Locked;
            }
            set
            {
                _Locked = value;
                OnPropertyChanged("Locked");
            }
        }

        private object _Code;

        public object Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
                OnPropertyChanged("Code");
            }
        }

        private Guid _Hash;

        public Guid Hash
        {
            get
            {
                return _Hash;
            }
            set
            {
                _Hash = value;
            }
        }

        private string _ResourceCode;

        public string ResourceCode
        {
            get
            {
                return _ResourceCode;
            }
            set
            {
                _ResourceCode = value;
                OnPropertyChanged("ResourceCode");
            }
        }

        public List<IPFTaskItem> Sisters { get; set; }

        private string _Name;

        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        private int _ID;

        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
                OnPropertyChanged("ID");
            }
        }

        public double OverlayValue { get; set; }

        public int OverlayID { get; set; }

        private DateTime _QueueStartTime;

        /// <summary>
        /// For resources, each write rolls times up to operation and order through
        /// UpdateQueueAndStockTimes before the notification.
        /// </summary>
        public DateTime QueueStartTime
        {
            get
            {
                return _QueueStartTime;
            }
            set
            {
                _QueueStartTime = value;
                if (Type == TaskType.Resource)
                {
                    UpdateQueueAndStockTimes();
                }
                OnPropertyChanged("QueueStartTime");
                OnPropertyChanged("QueueCompleatedDateTime");
            }
        }

        public bool EnableEditTimes
        {
            get
            {
                return Type == TaskType.Resource;
            }
        }

        private TimeSpan _QueueDuration;

        public TimeSpan QueueDuration
        {
            get
            {
                return _QueueDuration;
            }
            set
            {
                _QueueDuration = value;
                OnPropertyChanged("QueueDuration");
            }
        }

        private TimeSpan _StockDuration;

        public TimeSpan StockDuration
        {
            get
            {
                return _StockDuration;
            }
            set
            {
                _StockDuration = value;
                OnPropertyChanged("StockDuration");
            }
        }

        private DateTime _RunStartTime;

        public DateTime RunStartTime
        {
            get
            {
                return _RunStartTime;
            }
            set
            {
                _RunStartTime = value;
                OnPropertyChanged("RunStartTime");
                OnPropertyChanged("RunCompleatedDateTime");
            }
        }

        private TimeSpan _RunEffort;

        public TimeSpan RunEffort
        {
            get
            {
                return _RunEffort;
            }
            set
            {
                _RunEffort = value;
                OnPropertyChanged("RunEffort");
            }
        }

        private DateTime _StockEndTime;

        public DateTime StockEndTime
        {
            get
            {
                return _StockEndTime;
            }
            set
            {
                _StockEndTime = value;
                if (Type == TaskType.Resource)
                {
                    UpdateQueueAndStockTimes();
                }
                OnPropertyChanged("StockEndTime");
                OnPropertyChanged("StockCompleatedDateTime");
            }
        }

        public List<IDocLine> RelatedLines
        {
            get
            {
                return _relatedLines;
            }
            set
            {
                _relatedLines = value;
                OnPropertyChanged("RelatedLines");
            }
        }

        public bool HasRelatedLines
        {
            get
            {
                return RelatedLines.Any();
            }
        }

        private bool _wasMoved;

        public bool WasMoved
        {
            get
            {
                return _wasMoved;
            }
            set
            {
                _wasMoved = value;
                OnPropertyChanged("WasMoved");
            }
        }

        private bool _hasAditionalDynamicFields;

        public bool HasAdditionalDynamicFields
        {
            get
            {
                return _hasAditionalDynamicFields;
            }
            set
            {
                _hasAditionalDynamicFields = value;
                OnPropertyChanged("HasAditionalDynamicFields");
            }
        }

        public string MachineCode { get; set; }

        /// <summary>
        /// When true, the task belongs to the group in RelatedTools, whose members share one
        /// Schedule, start together and copy each other's freeze.
        /// </summary>
        public bool ToolManagmentAffected { get; set; }

        public List<IPFTaskItem> RelatedTools { get; set; }

        public bool ValueChanged { get; set; }

        /// <summary>
        /// Freezing pins both start limits to Start and both finish limits to the value from
        /// FreezeWindow.GetFinishToPin. Unfreezing opens all four limits and writes back the saved
        /// start and effort. The freeze value is then copied to each group member that differs,
        /// which runs that member's handler.
        /// </summary>
        private void OnFreezeChanged()
        {
            if (Freeze)
            {
                var finishToPin = FreezeWindow.GetFinishToPin(Start, Finish, () => RunEndTime);
                MinStart = Start;
                MaxStart = Start;
                MinFinish = finishToPin;
                MaxFinish = finishToPin;
            }
            else
            {
                // Start and Effort are read before the limits are cleared and written back
                // afterwards. The setters ignore equal values, so nothing fires when they are
                // unchanged.
                var start = Start;
                var effort = Effort;
                MinStart = null;
                MaxStart = null;
                MinFinish = null;
                MaxFinish = null;
                Start = start;
                Effort = effort;
            }
            if (RelatedTools != null)
            {
                foreach (var tool in RelatedTools)
                {
                    // Members that already hold the value are skipped, which ends the chain after
                    // one pass through the group.
                    if (tool.Freeze != Freeze)
                    {
                        tool.Freeze = Freeze;
                    }
                }
            }
        }

        private bool _Freeze;

        public bool Freeze
        {
            get
            {
                return _Freeze;
            }
            set
            {
                _Freeze = value;
                OnPropertyChanged("Freeze");
            }
        }

        private bool _LockWholeMO;

        public bool LockWholeMO
        {
            get
            {
                return _LockWholeMO;
            }
            set
            {
                _LockWholeMO = value;
                OnPropertyChanged("LockWholeMO");
            }
        }

        public List<int> SalesOrdersDocNumbers
        {
            get
            {
                return _SalesOrdersDocNumbers;
            }
            set
            {
                _SalesOrdersDocNumbers = value;
                OnPropertyChanged("SalesOrdersDocNumbers");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised synchronously. The constructor subscribes the class's own handler first, so
        /// TaskItem_PropertyChanged runs before outside listeners.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Property names whose change marks the parent task Changed.
        /// </summary>
        private static string[] FieldsThatAffectsFormMode = new string[] { "Start", "Finish", "Effort", "ResourceCode", "Duration", "Changed", "QueueDuration", "StockDuration", "LockWholeMO", "Freeze", "SetupEffort" };

        /// <summary>
        /// Kinds of change handled by UpdateDependencyLag; Start and Duration also drive
        /// UpdateTimes.
        /// </summary>
        public enum ChangeType
        {
            Start = 0,
            Duration = 1,
            Stock = 2,
            Queue = 3,
            Setup = 4,
        }
    }
}
