/*
 * Builds the Gantt task tree for one manufacturing order: a top-level order row, a row for each
 * operation beneath it, and a row for each resource beneath each operation, all appended to the
 * shared Tasks collection with parents before their children. Historical operations and resources
 * are loaded first through CreateHistoricalOperation and CreateNewResource. Then every operation
 * in OperationsData gets a current row, whose resource rows are filled from the order's resource
 * data and the resources dictionary. Machine rows, and the rows that name them through
 * MachineCode, are bound to one shared Schedule built from their combined calendars. Once the tree
 * exists, finish-start links are wired between current operation rows, the order row's status and
 * lock state are set, and its PropertyChanged is hooked last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls.Primitives;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Charts;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.output;
using CylaLia.ProcessForce.Gantt.ui;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Settings;
using CylaLia.ProcessForce.Scheduling.Gantt;
using DlhSoft.Windows.Controls;
using DlhSoft.Windows.Data;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
using Xceed.Wpf.Toolkit;
using Xceed.Wpf.Toolkit.PropertyGrid;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Reads and advances the shared morPos counter and returns it after the increment. With
        /// morPos at 4, the order row gets Position 4 and the method returns 5. A resource code
        /// missing from the dictionary is handled differently by the two passes: a historical row
        /// is logged and dropped, while a current row is kept as a zero-length milestone without an
        /// assignment.
        /// </summary>
        private int LoadMORToChart(Dictionary<string, Resource> resources, ManufacturingOrder item)
        {
            // Called before any field of the order is read, so every value copied below is taken
            // after it has run.
            item.Initialize();
            var td = new TaskItem();
            td.Position = morPos;
            morPos += 1;
            td.Content = item.DocNum;
            td.RequiredDate = item.RequiredDate;
            td.Type = TaskType.MOR;
            td.ID = item.DocEntry;
            td.Start = item.Start;
            td.QueueStartTime = item.Start;
            td.Presentation = BuildPresentation(item, td);
            td.ExchangeData = item;
            // Locked stays false until the no-children branch near the end, so every resource row
            // below copies false from td.Locked.
            td.Locked = false;
            this.Tasks.Add(td);
            List<IPFTaskItem> secondlevel = new List<IPFTaskItem>();
            int operationPosInMo = 1;
            List<IPFTaskItem> sisters2 = new List<IPFTaskItem>();
            // Each historical operation becomes a second-level row in sisters2. The secondlevel
            // list is replaced for each one, so every historical operation owns its own list of
            // resource rows.
            foreach (var hitOper in item.OperationsData.Where(x => x.HistoricalData))
            {
                var tdhis = CreateHistoricalOperation(hitOper, operationPosInMo);
                tdhis.Presentation = BulidPresentation(item, hitOper, tdhis);

                tdhis.Parent = td;
                operationPosInMo++;

                tdhis.Sisters = sisters2;

                // The earliest QueueStartTime is taken from all historical resources of the order,
                // not only this operation's, so every historical operation row gets the same
                // start. If none exist, the start set by CreateHistoricalOperation stays.
                var firsthres = item.Resources.Where(x => x.HistoricalData)
                    .OrderBy(x => x.QueueStartTime).FirstOrDefault();

                if (firsthres != null)
                    tdhis.Start = firsthres.QueueStartTime;

                this.Tasks.Add(tdhis);
                sisters2.Add(tdhis);
                secondlevel = new List<IPFTaskItem>();

                int resPosInOper = 1;
                // Each row that has a MachineCode and a MachineLineNum above zero is compared with
                // the first row in the order carrying the same pair, and both are made inactive
                // when their Active values differ. Example: A is active, B inactive and C active,
                // all with one pair. B against A turns A and B off, then C against the now
                // inactive A turns C off. This pass does not use the current operation and repeats
                // once per historical operation.
                foreach (var hitoperres in item.Resources)
                {
                    if (string.IsNullOrEmpty(hitoperres.MachineCode) || hitoperres.MachineLineNum <= 0)
                        continue;

                    var mr = item.Resources.Where(x => x.MachineCode == hitoperres.MachineCode && x.MachineLineNum == hitoperres.MachineLineNum).FirstOrDefault();
                    if (mr != null && hitoperres.Active != mr.Active)
                    {
                        mr.Active = false;
                        hitoperres.Active = false;
                    }
                }

                // Every historical resource of the order, not filtered by operation, is attached
                // under this historical operation. The position counts up even for a row that
                // fails, so a failed row leaves a gap in the positions.
                foreach (var item2 in item.Resources.Where(x => x.HistoricalData))
                {
                    var td2 = CreateNewResource(item2, resPosInOper);
                    td2.Parent = tdhis;
                    if (item2.AdditionalTaskData != null)
                        if (item2.AdditionalTaskData.Any(x => x.IsEditable != EditingMode.None))
                            td2.HasAdditionalDynamicFields = true;

                    resPosInOper++;
                    td2.Code = item2.ResourceCode;
                    td2.ResourceCode = item2.ResourceCode;
                    td2.Remarks = item2.Remarks;
                    td2.Content = item2.ResourceName;
                    var assigment2 = new AssigmentItem();
                    // Indexing the dictionary throws when the code is missing. The catch logs the
                    // error, and the row never reaches secondlevel or Tasks, so each row in
                    // secondlevel carries exactly one assignment for the First() call in the
                    // machine grouping below.
                    try
                    {
                        assigment2.ResourceItem = resources[item2.ResourceCode];
                        td2.Assignments.Add(assigment2);
                        td2.ResourceType = resources[item2.ResourceCode].RscType;
                        td2.Sisters = secondlevel;
                        td2.Presentation = BulidPresentation(item, item2, td2);
                        td2.Locked = td.Locked;
                        secondlevel.Add(td2);
                        this.Tasks.Add(td2);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                    }
                }

                // Machines are taken by distinct code here. Only the first row with that code
                // joins the shared schedule, together with the rows whose MachineCode names
                // it.
                var machines = secondlevel.Where(x => (x.ExchangeData as ManufacturingOrderResources).RscType == ResourceType.Machine).Select(x => x.ResourceCode).Distinct();
                foreach (var machine in machines)
                {
                    var list = new List<IPFTaskItem>();
                    list.Add(secondlevel.FirstOrDefault(x => x.ResourceCode == machine));
                    list.AddRange(secondlevel.Where(x => (x.ExchangeData as ManufacturingOrderResources).MachineCode == machine));
                    // The group's calendars are merged into one Callendar, and its DayProvider
                    // drives a single Schedule named "Multi".
                    var cals = new List<Callendar>();
                    foreach (var v in list)
                    {
                        cals.Add(((v.Assignments.First() as AssigmentItem).ResourceItem as Resource).ResourceCallendar);
                    }
                    Callendar callendar = new Callendar(cals);

                    Schedule schedule = new Schedule("Multi", callendar.DayProvider);
                        // All members of a group reference the same Schedule instance and the same
                        // list as RelatedTools, and each is marked as affected by tool management.
                        foreach (var  v in list)
                    {
                        v.ToolManagmentAffected = true;
                        v.RelatedTools = list;
                        v.Schedule = schedule;
                    }
                }
                tdhis.Childs = secondlevel;
                // A historical operation without any resource rows is shown as a milestone.
                if (secondlevel.Count == 0)
                    tdhis.IsMilestone = true;
                // The operation is flagged when any child has additional data with an editing mode
                // other than None. Null AdditionalTaskData counts as not editable.
                if (tdhis.Childs.Any(x => (x.ExchangeData as ManufacturingOrderResources).AdditionalTaskData?.Any(z => z.IsEditable != EditingMode.None) == true))
                    tdhis.HasAdditionalDynamicFields = true;
            }

            List<IPFTaskItem> secondlevel2 = new List<IPFTaskItem>();
            var task_second_level_subtask = new List<IPFTaskItem>();

            int operationPosInMoCurrent = 1;
            // Every operation, historical ones included, gets a current row here. These are new
            // objects, separate from the historical rows held in sisters2.
            foreach (var operation in item.OperationsData)
            {
                var td2 = new TaskItem();
                td2.HistoricalData = false;
                td2.Position = operationPosInMoCurrent;
                operationPosInMoCurrent++;
                td2.LineNum = operation.LineNum;
                td2.Indentation = 1;
                // An operation named Cutting with sequence 10 is shown as "Cutting(10)".
                td2.Content = string.Format("{0}({1})", operation.OperationName, operation.OperationSequence);
                td2.Type = TaskType.Operation;
                td2.Sisters = secondlevel2;
                td2.IsMilestone = false;
                td2.ExchangeData = operation;
                td2.Presentation = BulidPresentation(item, operation, td2);
                td2.Code = operation.OperationCode;
                td2.Name = operation.OperationName;
                td2.Hash = operation.Hash;
                td2.Parent = td;
                td2.MaxStart = DateTime.MaxValue;
                // The earliest allowed start is one year before the day the order is loaded; the
                // latest is unbounded.
                td2.MinStart = DateTime.Today.AddYears(-1);
                td2.OverlayValue = operation.OverrideValue;
                td2.ID = operation.OperationID;
                td2.OverlayID = operation.OperationOverrideID;
                td2.Sequence = operation.OperationSequence;
                td2.OperationQuantity = operation.OperationQuantity;
                td2.AdvancedRelationType = operation.RelationType;
                td2.hasAdvancedReations = operation.HasAdvancedRelation;
                this.Tasks.Add(td2);
                secondlevel2.Add(td2);
                task_second_level_subtask = new List<IPFTaskItem>();
                int resPosInOper2 = 1;

                // Resources are matched to the operation by OperationID alone, whatever their
                // HistoricalData flag.
                foreach (var item2 in item.Resources.Where(x => x.OperationID == operation.OperationID))
                {
                    var td3 = new TaskItem();
                    td3.HistoricalData = false;
                    td3.IsVisible = true;
                    td3.Position = resPosInOper2;
                    resPosInOper2++;
                    td3.Code = item2.ResourceCode;
                    td3.ResourceCode = item2.ResourceCode;
                    td3.Remarks = item2.Remarks;
                    td3.Content = item2.ResourceName;
                    var assigment3 = new AssigmentItem();

                    try
                    {
                        // With a known code, effort is setup plus run time: 30 minutes of setup
                        // and 2 hours of run give 2 hours 30 minutes. Queue, stock and run times
                        // are copied straight from the resource data.
                        if (resources.ContainsKey(item2.ResourceCode))
                        {
                            assigment3.ResourceItem = resources[item2.ResourceCode];
                            td3.Assignments.Add(assigment3);
                            td3.ResourceType = resources[item2.ResourceCode].RscType;
                            td3.IsMachine = resources[item2.ResourceCode].RscType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Machine;
                            td3.Effort = item2.SetupTime + item2.RunTime;
                            td3.SetupEffort = item2.SetupTime;
                            td3.QueueDuration = item2.QueueTime;

                            td3.QueueStartTime = item2.QueueStartTime;
                            td3.StockDuration = item2.StockTime;
                            td3.RunStartTime = item2.RunStartTime;
                            td3.RunEffort = item2.RunTime;
                            td3.StockEndTime = item2.StockEndTime;
                        }
                        else
                        {
                            // With an unknown code, SetupStartTime on the order's resource data is
                            // overwritten with the earliest SetupStartTime among the
                            // non-historical resources, when any exist. The row then becomes a
                            // zero-length milestone at that time, with no assignment.
                            if (item.Resources.Count(x => !x.HistoricalData) > 0)
                            {
                                item2.SetupStartTime = item.Resources.Where(x => !x.HistoricalData).Min(y => y.SetupStartTime);
                            }
                            td3.ResourceType = item2.RscType;
                            td3.Effort = TimeSpan.Zero;
                            td3.SetupEffort = TimeSpan.Zero;
                            td3.QueueDuration = TimeSpan.Zero;
                            td3.QueueStartTime = item2.SetupStartTime;
                            td3.StockDuration = TimeSpan.Zero;
                            td3.RunStartTime = item2.SetupStartTime;
                            td3.RunEffort = TimeSpan.Zero;
                            td3.StockEndTime = item2.SetupStartTime; ;
                            td3.IsMilestone = true;
                        }
                        td3.Name = item2.ResourceName;
                        td3.QuantityPerResource = item2.Quantity;
                        // A labour row starts at the earliest QueueStartTime among the order's
                        // rows that share its resource code. Any other type starts at its
                        // SetupStartTime.
                        if (td3.ResourceType == ResourceType.Labour)
                        {
                            if (item.Resources.Any(x => x.ResourceCode == item2.ResourceCode))
                                td3.Start = item.Resources.Where(x => x.ResourceCode == item2.ResourceCode).Min(y => y.QueueStartTime);
                            else
                            {
                                List<int> lst = this.GetPredacessor(item, item2.OperationID);
                                if (lst.Count > 0 && item.Resources.Any(x => lst.Contains(x.OperationID)))
                                    td3.Start = item.Resources.Where(x => lst.Contains(x.OperationID)).Max(y => y.QueueStartTime);
                                else
                                if (item.Resources.Any(x => x.Start == item.Start))
                                    td3.Start = item.Resources.Where(x => x.Start == item.Start).Min(y => y.QueueStartTime);
                                else
                                    td3.Start = item2.SetupStartTime;
                            }
                        }
                        else
                        {
                            td3.Start = item2.SetupStartTime;
                        }
                        td3.Rate = item2.RunRateType;
                        td3.Ratio = item2.RunValue;
                        td3.Indentation = 2;
                        td3.Type = TaskType.Resource;
                        td3.Sisters = task_second_level_subtask;
                        td3.Parent = td2;

                        if (item2.AdditionalTaskData != null)
                            if (item2.AdditionalTaskData.Any(x => x.IsEditable != EditingMode.None))
                                td3.HasAdditionalDynamicFields = true;

                        td3.RunRate = item2.RunRateType;
                        td3.CycleCap = item2.CycleCapacity;
                        td3.HasCycles = item2.HasCycles;
                        td3.RunValue = item2.RunValue; ;
                        td3.NumberOfResources = item2.NumberOfResources;
                        td3.Freeze = item2.Freeze;
                        td3.ToolManagmentAffected = false;
                        td3.ExchangeData = item2;
                        td3.Presentation = BulidPresentation(item, item2, td3);
                        td3.MachineCode = item2.MachineCode;
                        td3.SetupCompleatedEffort = item2.SetupComleated;
                        td3.StockCompleatedDuration = item2.StockCompleated;
                        // Completed run effort comes from ComputeRunTimeSpan applied to the
                        // receipted quantity, and is zero when nothing has been receipted.
                        td3.RunCompleatedEffort = item2.ReceiptedQuantity == 0 ? TimeSpan.Zero : td3.ComputeRunTimeSpan(item2.ReceiptedQuantity);
                        td3.QueueCompleatedDuration = item2.QueueCompleated;
                        td3.ReceiptedQuantity = item2.ReceiptedQuantity;

                        // A Suspended status on the order's resource data is reset to New on load.
                        if (item2.Status == Scheduling.Task.TaskStatus.Suspended)
                            item2.Status = Scheduling.Task.TaskStatus.New;

                        td3.Active = item2.Active;

                        td3.Locked = td.Locked;

                        task_second_level_subtask.Add(td3);
                        // This runs after the row joins its sister list, so Start always ends
                        // equal to whatever OrginalStartTime reports at this point, overriding the
                        // start chosen above.
                        if (td3.Start != td3.OrginalStartTime)
                            td3.Start = td3.OrginalStartTime;
                        this.Tasks.Add(td3);
                        if (td3.Parent != null)
                        {
                            td3.UpdateQueueAndStockTimes();
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                    }
                }

                // Unlike the historical pass, each machine row forms its own group, rather than
                // each distinct code. If two machine rows share a code, rows linked to that code
                // join both groups and keep the Schedule and RelatedTools of the later one.
                var machines = task_second_level_subtask.Where(x => (x.ExchangeData as ManufacturingOrderResources).RscType == ResourceType.Machine);
                foreach (var machine in machines)
                {
                    var list = new List<IPFTaskItem>();
                    list.Add(machine);
                    list.AddRange(task_second_level_subtask.Where(x => (x.ExchangeData as ManufacturingOrderResources).MachineCode == machine.ResourceCode));
                    var cals = new List<Callendar>();
                    foreach (var v in list)
                    {
                        // A machine or linked row that fell into the no-dictionary branch has no
                        // assignment and adds no calendar (the combined calendar skips nulls).
                        cals.Add(((v.Assignments.FirstOrDefault() as AssigmentItem)?.ResourceItem as Resource)?.ResourceCallendar);
                    }
                    Callendar callendar = new Callendar(cals);

                    Schedule schedule = new Schedule("Multi", callendar.DayProvider);

                    // Linked, non-machine rows copy the run rate, receipted quantity, completed
                    // run effort, cycle data and resource count from the machine, so they run at
                    // the machine's pace; a machine row with no resource gives them nothing.
                    TaskItem machineItem = list.FirstOrDefault(x => x.IsMachine == true) as TaskItem;
                    double quantity = machineItem == null ? 0 : machineItem.ReceiptedQuantity;
                    foreach (var v in list)
                    {
                        v.ToolManagmentAffected = true;
                        v.RelatedTools = list;
                        v.Schedule = schedule;
                        if (v.IsMachine || machineItem == null) continue;
                        v.RunRate = machineItem.RunRate;
                        v.RunValue = machineItem.RunValue;
                        v.ReceiptedQuantity = quantity;
                        v.RunCompleatedEffort = machineItem.RunCompleatedEffort;
                        v.HasCycles = machineItem.HasCycles;
                        v.CycleCap = machineItem.CycleCap;
                        v.NumberOfResources = machineItem.NumberOfResources;
                    }
                }
                // A current operation row stays a non-milestone even with no children, because
                // IsMilestone was set false when it was created.
                td2.Childs = task_second_level_subtask;
                if (td2.Childs.Any(x => (x.ExchangeData as ManufacturingOrderResources).AdditionalTaskData?.Any(z => z.IsEditable != EditingMode.None) == true))
                    td2.HasAdditionalDynamicFields = true;
            }
            // Current operation rows come first, then historical ones. Union drops any item
            // already present.
            td.Childs = secondlevel2.Union(sisters2).ToList();

            // Predecessor links are built only between current operation rows, in LineNum order.
            // Each link is finish-start with zero lag and points to the row whose ExchangeData is
            // the predecessor object.
            foreach (var operrow in secondlevel2.OrderBy(x => (x.ExchangeData as ManufacturingOrderOperation).LineNum))
            {
                var tdd = new List<IPredecessorItem>();
                foreach (var predacessor in (operrow.ExchangeData as Scheduling.Task.IOperationTask).Predacessors)
                {
                    var op = secondlevel2.FirstOrDefault(x => x.ExchangeData == predacessor);
                    // A predecessor with no matching row throws out of this method. By then the
                    // order's rows are already in Tasks and morPos has already advanced.
                    if (op == null)
                    {
                        throw new Exception("Huston we have a problem");
                    }
                    tdd.Add(new PredecessorsItem() { TaskItem = op, Lag = TimeSpan.Zero, DependencyType = DependencyType.FinishStart });
                }
                operrow.Predecessors = tdd;

                // Queue-type dependency lag is recomputed only after this row's full predecessor
                // list has been assigned.
                if (!operrow.HistoricalData)
                    operrow.UpdateDependencyLag(TaskItem.ChangeType.Queue);
            }
            // The status stays editable unless the order is Started.
            td.ManufacturingOrderStatusisEditable = (item.Status == ManufacturingOrderStatus.Started) ? false : true;
            td.ManufacturingOrderStatus = item.Status;

            // No children means the order has no operations at all, since every operation gets a
            // row. The order row is then flattened to an inactive, locked, zero-length entry at
            // item.Start with no sisters.
            if (td.Childs.Count == 0)
            {
                td.Start = item.Start;
                td.Effort = TimeSpan.Zero;
                td.Rate = RateType.FixedHours;
                td.RunRate = RateType.FixedHours;
                td.CycleCap = 0;
                td.HasCycles = false;
                td.RunValue = 0;
                td.NumberOfResources = 1;
                td.Ratio = 0;
                td.Finish = item.Start;
                td.SetupEffort = TimeSpan.Zero;
                td.QueueDuration = TimeSpan.Zero;
                td.QueueStartTime = item.Start;
                td.StockDuration = TimeSpan.Zero;
                td.RunStartTime = item.Start;
                td.RunEffort = TimeSpan.Zero;
                td.StockEndTime = item.Start;
                td.ToolManagmentAffected = false;
                td.SetupCompleatedEffort = TimeSpan.Zero;
                td.StockCompleatedDuration = TimeSpan.Zero;
                td.ManufacturingOrderStatusisEditable = false;
                td.Duration = TimeSpan.Zero;
                td.Effort = TimeSpan.Zero;
                td.Sisters = new List<IPFTaskItem>();
                td.Active = false;
                td.Locked = true;
            }

            // The order's Freeze flag sets LockWholeMO, and then the LockMO command runs with
            // true.
            td.LockWholeMO = item.Freeze;
            td.LockMO.Execute(true);
            td.ManufacturingOrderPriority = item.Prority;

            // The handler is attached last, so none of the assignments above, including the LockMO
            // call, reach TaskItemPropertyChanged through td's own event.
            td.PropertyChanged += TaskItemPropertyChanged;

            return morPos;
        }
    }
}
