/*
 * Turns one manufacturing order into a tree of Gantt task items. The order becomes a top-level
 * task, each of its operations becomes a child task, and each resource row of an operation becomes
 * a grandchild task. Historical operations are built first and planned operations second, and
 * every item is appended to the shared Tasks collection as it is created. Resources that share a
 * machine code are grouped so they use one combined calendar. For planned operations, each
 * machine's run figures are also copied onto its tools. Predecessor links come from the
 * operations' exchange data, and the order task is returned, or null if anything outside the
 * per-resource guards throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Scheduling.Task;
using DlhSoft.Windows.Data;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel
    {
        /// <summary>
        /// Gives back the order task, whose Childs lists all operation tasks. It returns null on
        /// failure; tasks already appended to Tasks before the failure stay there.
        /// </summary>
        internal IPFTaskItem LoadManufacturingOrder(Tasks.ExchangeData.ManufacturingOrder item)
        {
            try
            {
                // Indexes the model's resources by code for the lookups below. Add throws on a
                // duplicate ResourceCode; the outer catch handles that, so the whole order then
                // loads as null.
                var resources = new Dictionary<string, Resource>();
                foreach (var item1 in Resources)
                {
                    resources.Add(item1.ResourceCode, item1);
                }

                var morTask = new TaskItem();
                // morPos is shared across calls and advanced once per loaded order, so orders
                // loaded one after another get increasing positions.
                morTask.Position = morPos;
                morPos++;
                morTask.Content = item.DocNum;
                morTask.RequiredDate = item.RequiredDate;
                morTask.Type = TaskType.MOR;
                morTask.ID = item.DocEntry;
                morTask.Start = item.Start;
                morTask.Presentation = BuildPresentation(item, morTask);
                morTask.ExchangeData = item;
                // The order counts as locked as soon as any active resource row has a nonzero
                // receipted quantity. Inactive rows are ignored even if they have receipts. The
                // flag is later copied onto every resource task of the order.
                var locked = false;
                foreach (var item1 in item.Resources)
                {
                    if (item1.Active)
                        if (item1.ReceiptedQuantity != 0) { locked = true; break; }
                }
                morTask.Locked = locked;
                // The order task enters Tasks before its children, so Tasks holds the order, then
                // each operation directly followed by its own resources.
                Tasks.Add(morTask);

                // Operation positions count from 1 within each pass; the planned pass below resets
                // the counter to 1, so historical and planned operations both start at 1.
                var operProsition = 1;
                // Historical operations share this list as their Sisters, and it is merged into
                // the order's Childs at the end.
                List<IPFTaskItem> opChilds = new List<IPFTaskItem>();
                foreach (var hitOper in item.OperationsData.Where(b => b.HistoricalData))
                {
                    var oper = new TaskItem();
                    oper.HistoricalData = true;

                    oper.Position = operProsition;
                    operProsition++;
                    oper.Indentation = 1;
                    oper.Content = $"{hitOper.OperationName}({hitOper.OperationSequence})";
                    oper.Type = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskType.Operation;
                    oper.Sisters = opChilds;
                    oper.Effort = TimeSpan.Zero;

                    // The operation starts at the earliest QueueStartTime among its active
                    // resource rows. If it has no active rows, Start keeps its default value.
                    var starttime = (from b in item.Resources where b.OperationID == hitOper.OperationID && b.Active orderby b.QueueStartTime select b).FirstOrDefault();
                    if (starttime != null)
                        oper.Start = starttime.QueueStartTime;

                    oper.MinStart = DateTime.MinValue;
                    oper.ExchangeData = hitOper;
                    oper.Presentation = BulidPresentation(item, hitOper, oper);
                    oper.Code = hitOper.OperationCode;
                    oper.Name = hitOper.OperationName;
                    oper.Hash = hitOper.Hash;
                    oper.Parent = morTask;
                    oper.OverlayValue = hitOper.OverrideValue;
                    oper.ID = hitOper.OperationID;
                    oper.OverlayID = hitOper.OperationOverrideID;
                    oper.Sequence = hitOper.OperationSequence;
                    oper.OperationQuantity = hitOper.OperationQuantity;
                    Tasks.Add(oper);
                    opChilds.Add(oper);

                    var childs = new List<IPFTaskItem>();
                    var resprosition = 1;
                    // Every resource row of the operation is taken here, active or not.
                    foreach (var item1 in item.Resources.Where(b => b.OperationID == hitOper.OperationID))
                    {
                        var resource = new TaskItem();
                        // The position is set and advanced before the guarded block, so a row that
                        // fails inside the try still uses up a position number.
                        resource.Position = resprosition;
                        resource.HistoricalData = true;
                        resprosition++;
                        resource.Code = item1.ResourceCode;
                        resource.ResourceCode = item1.ResourceCode;
                        resource.Remarks = item1.Remarks;
                        oper.Content = item1.ResourceName;
                        AssigmentItem assigment = new AssigmentItem();
                        try
                        {
                            // The indexer throws KeyNotFoundException for a code missing from the
                            // model. The catch below logs it, and that row is left out of childs
                            // and Tasks.
                            assigment.ResourceItem = resources[item1.ResourceCode];
                            resource.Assignments.Add(assigment);
                            resource.Name = item1.ResourceName;
                            resource.QuantityPerResource = item1.ResourceQuantity;
                            resource.Start = item1.SetupStartTime;
                            resource.Effort = item1.SetupTime + item1.RunTime;
                            resource.Rate = item1.RunRateType;
                            resource.RunRate = item1.RunRateType;
                            resource.CycleCap = item1.CycleCapacity;
                            resource.HasCycles = item1.HasCycles;
                            resource.RunValue = item1.RunValue;
                            resource.NumberOfResources = item1.NumberOfResources;
                            resource.ResourceType = resources[item1.ResourceCode].RscType;
                            resource.Ratio = item1.RunValue;
                            resource.Indentation = 2;
                            resource.Type = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskType.Resource;
                            resource.Sisters = childs;
                            resource.Parent = oper;
                            resource.SetupEffort = item1.SetupTime;

                            resource.QueueDuration = item1.QueueTime;
                            resource.QueueStartTime = item1.QueueStartTime;

                            resource.StockDuration = item1.StockTime;

                            resource.RunStartTime = item1.RunStartTime;
                            resource.RunEffort = item1.RunTime;

                            resource.StockEndTime = item1.StockEndTime;
                            resource.ToolManagmentAffected = false;
                            resource.ExchangeData = item1;
                            resource.Presentation = BulidPresentation(item, item1, resource);
                            resource.MachineCode = item1.MachineCode;
                            resource.SetupCompleatedEffort = item1.SetupComleated;
                            resource.StockCompleatedDuration = item1.StockCompleated;
                            resource.ReceiptedQuantity = item1.ReceiptedQuantity;
                            // The historical rule: completed run effort is zero only when nothing
                            // was receipted, the row has no cycles, and its rate is one of the
                            // three fixed types. For example, receipt 0 with FixedHours and no
                            // cycles gives zero, but receipt 0 with any other rate type still
                            // calls ComputeRunTimeSpan(0).
                            if (item1.ReceiptedQuantity == 0 && item1.HasCycles == false
                                && (item1.RunRateType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedHours
                                    || item1.RunRateType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedMinutes
                                    || item1.RunRateType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.RateType.FixedSeconds))
                            {
                                resource.RunCompleatedEffort = TimeSpan.Zero;
                            }
                            else
                            {
                                resource.RunCompleatedEffort = resource.ComputeRunTimeSpan(item1.ReceiptedQuantity);
                            }
                            resource.QueueCompleatedDuration = item1.QueueCompleated;

                            resource.Active = item1.Active;

                            // Every resource shares the order's lock state, which was computed
                            // from receipts above.
                            resource.Locked = morTask.Locked;

                            childs.Add(resource);
                            Tasks.Add(resource);
                        }
                        catch (Exception err)
                        {
                            ExceptionHanlder.AddErrorToEventLog(err.Message, err);
                        }
                    }
                    // The historical grouping runs once per distinct machine code. Each group
                    // holds the first machine with that code plus every active non-machine
                    // resource carrying the same code. In this pass IsMachine is only read, never
                    // set.
                    foreach (var machine in (from b in childs where b.IsMachine select b.MachineCode).Distinct())
                    {
                        var toolmanageOnResource = new List<IPFTaskItem>();
                        toolmanageOnResource.Add((from b in childs where b.IsMachine && b.MachineCode == machine select b).FirstOrDefault());

                        toolmanageOnResource.AddRange((from b in childs where b.IsMachine == false && b.Active && b.MachineCode == machine select b));
                        List<Callendar> clndList = new List<Callendar>();
                        foreach (var item2 in toolmanageOnResource)
                        {
                            // Each member contributes the calendar of its first assignment's
                            // resource. The combined calendar feeds one schedule, which every
                            // member of the group then shares.
                            clndList.Add((item2.Assignments.First().ResourceItem as Resource).ResourceCallendar);
                        }
                        var clnd = new Callendar(clndList);
                        Schedule sch = new Schedule("Multi", clnd.DayProvider);
                        foreach (var item1 in toolmanageOnResource)
                        {
                            // Group members are marked as tool-managed and point to the same
                            // RelatedTools list, so a change to one can be traced to the others.
                            item1.ToolManagmentAffected = true;
                            item1.RelatedTools = toolmanageOnResource;
                            item1.Schedule = sch;
                        }
                    }
                    oper.Childs = childs;
                    // A historical operation with no resource rows that loaded becomes a
                    // milestone; planned operations are always set as non-milestones.
                    if (childs.Count == 0)
                        oper.IsMilestone = true;
                }

                // Planned operations are collected here. Only this list is searched when
                // predecessors are resolved below.
                var docChilds = new List<IPFTaskItem>();

                operProsition = 1;
                var taskresources = new List<IPFTaskItem>();
                foreach (var operation in item.OperationsData.Where(b => !b.HistoricalData))
                {


                    var oper = new TaskItem();

                    oper.HistoricalData = false;

                    oper.Position = operProsition;
                    operProsition++;
                    oper.Indentation = 1;
                    oper.Content = $"{operation.OperationName}({operation.OperationSequence})";
                    oper.Type = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskType.Operation;
                    oper.Sisters = docChilds;
                    oper.IsMilestone = false;
                    oper.ExchangeData = operation;
                    oper.Presentation = BulidPresentation(item, operation, oper);
                    oper.Code = operation.OperationCode;
                    oper.Name = operation.OperationName;
                    oper.Hash = operation.Hash;
                    oper.Parent = morTask;
                    oper.OverlayValue = operation.OverrideValue;
                    oper.ID = operation.OperationID;
                    oper.OverlayID = operation.OperationOverrideID;
                    oper.Sequence = operation.OperationSequence;
                    oper.OperationQuantity = operation.OperationQuantity;
                    Tasks.Add(oper);
                    docChilds.Add(oper);

                    // A fresh list is made for each planned operation and serves as both the
                    // Sisters and the Childs of that operation's resources.
                    taskresources = new List<IPFTaskItem>();
                    int resprosition = 1;
                    foreach (var item1 in item.Resources.Where(b => b.OperationID == operation.OperationID))
                    {
                        var resource = new TaskItem();

                        resource.HistoricalData = false;
                        resource.IsVisible = true;
                        resource.Position = resprosition;
                        resprosition++;
                        resource.Code = item1.ResourceCode;
                        resource.ResourceCode = item1.ResourceCode;
                        resource.Remarks = item1.Remarks;
                        oper.Content = item1.ResourceName;
                        AssigmentItem assigment = new AssigmentItem();
                        try
                        {
                            assigment.ResourceItem = resources[item1.ResourceCode];
                            resource.Assignments.Add(assigment);
                            resource.Name = item1.ResourceName;
                            // Only this pass sets IsMachine, from the resource type of the model
                            // resource.
                            resource.IsMachine = resources[item1.ResourceCode].RscType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Machine;
                            // Planned rows take their Quantity field here, while historical rows
                            // use ResourceQuantity.
                            resource.QuantityPerResource = item1.Quantity;
                            resource.Start = item1.SetupStartTime;
                            resource.Effort = item1.SetupTime + item1.RunTime;
                            resource.Rate = item1.RunRateType;
                            resource.Ratio = item1.RunValue;
                            resource.Indentation = 2;
                            resource.Type = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskType.Resource;
                            resource.ResourceType = resources[item1.ResourceCode].RscType;
                            resource.Sisters = taskresources;
                            resource.Parent = oper;
                            resource.RunRate = item1.RunRateType;
                            resource.CycleCap = item1.CycleCapacity;
                            resource.HasCycles = item1.HasCycles;
                            resource.RunValue = item1.RunValue;
                            resource.NumberOfResources = item1.NumberOfResources;

                            resource.SetupEffort = item1.SetupTime;

                            resource.QueueDuration = item1.QueueTime;
                            resource.QueueStartTime = item1.QueueStartTime;

                            resource.StockDuration = item1.StockTime;

                            resource.RunStartTime = item1.RunStartTime;
                            resource.RunEffort = item1.RunTime;

                            resource.StockEndTime = item1.StockEndTime;
                            resource.ToolManagmentAffected = false;
                            resource.ExchangeData = item1;
                            resource.Presentation = BulidPresentation(item, item1, resource);
                            resource.MachineCode = item1.MachineCode;
                            resource.SetupCompleatedEffort = item1.SetupComleated;
                            resource.StockCompleatedDuration = item1.StockCompleated;

                            // The planned rule is simpler than the historical one: zero completed
                            // run effort whenever nothing was receipted, whatever the rate type or
                            // cycles.
                            resource.RunCompleatedEffort = item1.ReceiptedQuantity == 0 ? TimeSpan.Zero : resource.ComputeRunTimeSpan(item1.ReceiptedQuantity);
                            resource.QueueCompleatedDuration = item1.QueueCompleated;
                            resource.ReceiptedQuantity = item1.ReceiptedQuantity;
                            resource.Active = item1.Active;
                            resource.Locked = morTask.Locked;
                            taskresources.Add(resource);
                            Tasks.Add(resource);
                        }
                        catch (Exception err)
                        {
                            ExceptionHanlder.AddErrorToEventLog(err.Message, err);
                        }

                    }
                    // Planned grouping runs once per machine resource, not per distinct code. When
                    // two machines share a code, the tools with that code end up with the
                    // RelatedTools and Schedule of the last group processed.
                    foreach (var machine in from b in taskresources where b.IsMachine == true select b)
                    {
                        var toolmanageOnResource = new List<IPFTaskItem>();

                        toolmanageOnResource.Add(machine);
                        toolmanageOnResource.AddRange((from b in taskresources where b.IsMachine == false && b.Active && b.MachineCode == machine.MachineCode select b));
                        List<Callendar> clndList = new List<Callendar>();
                        foreach (var item2 in toolmanageOnResource)
                        {
                            clndList.Add((item2.Assignments.First().ResourceItem as Resource).ResourceCallendar);
                        }
                        var clnd = new Callendar(clndList);
                        Schedule sch = new Schedule("Multi", clnd.DayProvider);
                        // The group's first member is the machine itself, so mch is that machine's
                        // task. Its receipted quantity becomes the finished quantity for its
                        // tools.
                        var mch = (from b in toolmanageOnResource where b.IsMachine == true select b as TaskItem).FirstOrDefault();
                        double finishedItemQuantity = mch == null ? 0 : mch.ReceiptedQuantity;
                        foreach (TaskItem item1 in toolmanageOnResource)
                        {
                            item1.ToolManagmentAffected = true;
                            item1.RelatedTools = toolmanageOnResource;
                            item1.Schedule = sch;
                            // Tools inherit the machine's run rate, run value, receipts, completed
                            // run effort, cycle settings and resource count, so a tool's run time
                            // tracks the machine it works on.
                            if (item1.IsMachine == false)
                            {

                                item1.RunRate = mch.RunRate;
                                item1.RunValue = mch.RunValue;
                                item1.ReceiptedQuantity = finishedItemQuantity;
                                item1.RunCompleatedEffort = mch.RunCompleatedEffort;
                                item1.HasCycles = mch.HasCycles;
                                item1.CycleCap = mch.CycleCap;
                                item1.NumberOfResources = mch.NumberOfResources;
                            }
                        }
                    }
                    // Resources that failed to load are missing from this list. Unlike the
                    // historical pass, an operation left empty is not turned into a milestone.
                    oper.Childs = taskresources;
                }
                // Planned operations come first and historical ones after. Union also drops any
                // item that appears in both lists.
                morTask.Childs = docChilds.Union(opChilds).ToList();
                // Predecessors are resolved in position order, and only for planned operations;
                // historical operations get no predecessor links here.
                foreach (var t in from b in docChilds orderby b.Position select b)
                {
                    List<DlhSoft.Windows.Data.IPredecessorItem> predecessors = new List<DlhSoft.Windows.Data.IPredecessorItem>();
                    foreach (var predacessor in (t.ExchangeData as IOperationTask).Predacessors)
                    {
                        // Predecessors are matched by reference (the same operation object), not by
                        // ID; the first planned operation that is it is taken.
                        IPFTaskItem pCandindate = (from b in docChilds where b.ExchangeData == predacessor select b).FirstOrDefault();
                        // A predecessor that is not among this order's planned operations aborts
                        // the whole load through the outer catch, so the method returns null.
                        if (pCandindate == null)
                            throw new Exception("Hustom we have a problem");
                        else
                            predecessors.Add(new PredecessorsItem() { TaskItem = pCandindate, Lag = TimeSpan.Zero, DependencyType = DependencyType.EndToStart });
                    }
                    // The queue lag update is called before the new predecessor list is assigned
                    // on the next line.
                    t.UpdateDependencyLag(TaskItem.ChangeType.Queue);
                    t.Predecessors = predecessors;
                }

                morTask.ManufacturingOrderStatus = item.Status;
                // Status stays editable unless the order is Started.
                morTask.ManufacturingOrderStatusisEditable = !(item.Status == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ManufacturingOrderStatus.Started);
                morTask.ManufacturingOrderPriority = item.Prority;
                // Only the order task is subscribed to TaskItemPropertyChanged; operation and
                // resource tasks created here are not.
                morTask.PropertyChanged += TaskItemPropertyChanged;
                return morTask;
            }
            catch (Exception err)
            {
                // Any failure outside the per-resource guards is logged under the "LoadScheduling"
                // tag, and the method falls through to return null.
                ExceptionHanlder.AddErrorToEventLog("LoadScheduling", err);
            }
            return null;
        }



    }
}
