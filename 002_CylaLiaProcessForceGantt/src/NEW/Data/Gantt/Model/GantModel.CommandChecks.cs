/*
 * Holds the quantity-split, save, presentation and command-availability logic of the Gantt model,
 * all working on the shared Tasks collection. AddAlternativeRscToQtyModel turns alternative
 * resources into new resource tasks. It inserts each one into the task tree and into the rows of
 * SplitModel. SaveAllManufacturingOrders gathers changed manufacturing orders and updated
 * calendars into one SchedulingDataPackage. RefreshPresentation updates or builds a task's
 * Presentation according to its TaskType. The Can* predicates decide whether commands may run,
 * mostly by asking TaskItem.CanMove with a drag role.
 */
using CylaLia.Core.Language;
using CylaLia.ProcessForce.Gantt.DAL.impl;
using CylaLia.ProcessForce.Gantt.DAL.impl.Helpers;
using CylaLia.ProcessForce.Gantt.Local;
using CylaLia.ProcessForce.Gantt.NEW.Controls.AlternativeResources;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Thumbs;
using CylaLia.ProcessForce.Gantt.NEW.Controls.ToolsWindow;
using CylaLia.ProcessForce.Gantt.NEW.Data.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Chart;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.Planning;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.NEW.Data.Presentation;
using CylaLia.ProcessForce.Gantt.ui;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Gantt.ui.Tools;
using CylaLia.ProcessForce.Gantt.UI.Base;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.Task;
using DlhSoft.Windows.Data;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
using DtosPF = CylaLia.ProcessForce.Gantt.DAL.impl.DTO.VirtualPF;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using CylaLia.ProcessForce.Gantt.DAL.impl.qtySplitWindow;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel : INotifyPropertyChanged
    {
        #region H03 Public Data

        public void AddAlternativeRscToQtyModel()
        {
            // When AlternativeResources is null the method does nothing; otherwise
            // SplitModel.Resources must hold at least one row, since First() throws on an empty
            // sequence.
            if (AlternativeResources != null)
            {
                // The task of the first split row is the template: indentation, parent, dates,
                // ExceededRequiredDate and the insert position all come from it.
                var task = (SplitModel.Resources.First().Task as TaskItem);
                // Where is lazy and SplitModel.Resources grows at the end of each pass, so a
                // second alternative with an already added ResourceCode is skipped too. For
                // example, alternatives X, X and Y add only one X and one Y.
                foreach (var newItem in AlternativeResources.Where(p => !SplitModel.Resources.Any(t => t.ResourceCode == p.ResourceCode)))
                {
                    TaskItem newtask = new TaskItem();
                    newtask.QuantityPerResource = 0;
                    newtask.NumberOfResources = newItem.NumberOfResources;
                    newtask.Active = true;
                    newtask.Code = newItem.ResourceCode;
                    newtask.CompletedEffort = TimeSpan.Zero;
                    newtask.Content = newItem.ResourceName;
                    newtask.HasCycles = newItem.HasCycles;
                    newtask.CycleCap = newItem.CycleCapacity;
                    newtask.Hash = Guid.NewGuid();
                    // Snapshot of the split tasks present at this moment, so a later alternative
                    // also lists the ones added before it in this loop.
                    newtask.Sisters = new List<IPFTaskItem>(SplitModel.Resources.Select(p => p.Task));
                    newtask.ResourceType = newItem.RscType;
                    newtask.RunRate = newItem.RunRate;
                    newtask.RunValue = newItem.RunValue;
                    newtask.Indentation = task.Indentation;
                    newtask.ResourceCode = newItem.ResourceCode;
                    newtask.SetupCompleatedEffort = TimeSpan.Zero;
                    newtask.StockDuration = newItem.StockDuration;
                    newtask.Type = TaskType.Resource;
                    newtask.Assignments = new List<IAssignmentItem>();
                    newtask.Locked = false;
                    newtask.ExceededRequiredDate = task.ExceededRequiredDate;

                    //Add resource assigment
                    AssigmentItem assignments = new AssigmentItem();
                    // FirstOrDefault leaves ResourceItem null when no resource in Resources has
                    // the alternative's code.
                    assignments.ResourceItem = Resources.FirstOrDefault(p => p.ResourceCode == newtask.Code.ToString());
                    newtask.Assignments.Add(assignments);
                    newtask.ToolManagmentAffected = false;
                    newtask.Parent = task.Parent;
                    newtask.RunEffort = TimeSpan.Zero;
                    newtask.Childs = new List<IPFTaskItem>();
                    newtask.Effort = newItem.SetupEffort;
                    newtask.Start = task.Start;
                    newtask.Finish = task.Finish;

                    // The new task becomes a sibling of the template under the template's parent.
                    newtask.Parent.Childs.Add(newtask);

                    // Each new task goes right after the template, so later additions land before
                    // earlier ones: adding A and then B gives the order template, B, A.
                    var index = Tasks.IndexOf(task);
                    Tasks.Insert(index + 1, newtask);

                    // The flag is set and SetupEffort, RunEffort and Effort are assigned again
                    // only after the task is in Tasks and its parent's Childs.
                    newtask.UpdateTieSpanAfterQtyChanging = true;
                    newtask.SetupEffort = newItem.SetupEffort;
                    newtask.RunEffort = TimeSpan.Zero;
                    newtask.MachineCode = newItem.MachineCode;
                    newtask.Effort = newItem.SetupEffort;
                    // The split row's Indentation is the cycle capacity for cycled resources and 1
                    // otherwise. For example, HasCycles with CycleCap 4 gives 4, and no cycles
                    // gives 1.
                    var ind = newtask.HasCycles ? newtask.CycleCap : 1;

                    SplitItem si = new SplitItem();
                    si.Task = newtask;
                    // The new row may take at most the quantity still free in the split model, and
                    // it starts at zero (OrgValue and CurrentValue).
                    si.MaxValue = SplitModel.FreeQuantity;
                    si.ResourceCode = newtask.Code.ToString();
                    si.IsNewItem = false;
                    si.IsFromBOM = true;
                    si.Indentation = ind;
                    si.NumberOfResources = newtask.NumberOfResources;
                    si.RunTime = newtask.RunValue;
                    si.RunRate = newtask.RunRate;
                    si.HasCycles = newtask.HasCycles;
                    si.CycleCapacity = newtask.CycleCap;
                    si.OrgValue = 0;
                    si.Change = true;
                    si.Ready = true;
                    SplitModel.Resources.Add(si);
                    // CurrentValue is set only after the row has been added to
                    // SplitModel.Resources.
                    si.CurrentValue = 0;

                    // The exchange data is a clone of the alternative, marked as created and
                    // ToBePlanned. It is attached to the template's parent operation, and its
                    // OperationID and OperationCode are copied from that operation, which must be
                    // a ManufacturingOrderOperation.
                    newtask.ExchangeData = ManufacturingOrderResources.Clone(newItem);
                    (newtask.ExchangeData as ManufacturingOrderResources).Created = true;
                    (newtask.ExchangeData as ManufacturingOrderResources).TaskState = TaskState.ToBePlanned;
                    (newtask.ExchangeData as ManufacturingOrderResources).Parent = (task.ExchangeData as ManufacturingOrderResources).Parent;
                    (newtask.ExchangeData as ManufacturingOrderResources).OperationID = ((newtask.ExchangeData as ManufacturingOrderResources).Parent as ManufacturingOrderOperation).OperationID;
                    (newtask.ExchangeData as ManufacturingOrderResources).OperationCode = ((newtask.ExchangeData as ManufacturingOrderResources).Parent as ManufacturingOrderOperation).OperationCode;

                    (newtask.ExchangeData as ManufacturingOrderResources).Active = true;

                    newtask.IsVisible = true;
                    // The presentation is built from the manufacturing order found above the new
                    // task.
                    var mor = GetParentMor(newtask );
                    newtask.Presentation = BulidPresentation(mor, newtask.ExchangeData as ManufacturingOrderResources,newtask);

                    
                    // Tool history is copied only when the template has related tools, and the
                    // template itself is excluded from that list.
                    if (task.RelatedTools != null)
                    {
                        SetHistorticalDataForToolsInAddResource(task, newtask, task.RelatedTools.Where(p => p != task).ToArray());
                    }
                }
            }
        }


        /// <summary>
        /// Returns null after logging and showing a message if anything throws, so callers must
        /// handle a null package.
        /// </summary>
        public SchedulingDataPackage SaveAllManufacturingOrders()
        {
            try
            {
                SchedulingDataPackage schedulingDataPackage = new SchedulingDataPackage();
                schedulingDataPackage.ManufacturingOrders = new List<ManufacturingOrder>();
                // Only MOR-type tasks whose Changed flag is set are saved; unchanged orders are
                // left out of the package.
                foreach (var task in Tasks.Where(p => p.Type == TaskType.MOR && (p as TaskItem).Changed))
                {
                    schedulingDataPackage.ManufacturingOrders.Add(SaveMORWithCreatingNewInformations((TaskItem)task));
                }
                schedulingDataPackage.Callendars = new List<CalendarModel>();
                // Each resource manager item is cast to Resource, and only calendars flagged
                // Updated are sent, keyed by resource code.
                foreach(var resource in ResourceManager.Resources.Select(a=>a.Item as Resource).ToList())
                {
                    if (resource.ResourceCallendar.Updated)
                        schedulingDataPackage.Callendars.Add(new CalendarModel(resource.ResourceCode, resource.ResourceCallendar));
                }

                schedulingDataPackage.NormalizationData = NormalizationData;
                // FormStatus and WaitForPropertyChange are set only on the success path, after the
                // package is complete.
                FormStatus = "OK";
                WaitForPropertyChange = true;
                return schedulingDataPackage;
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                MessageBox.Show("Save All " + ex.Message);
                return null;
            }
        }



        /// <summary>
        /// An existing Presentation is updated in place; a missing one is built from the task's
        /// exchange data and that of its ancestors.
        /// </summary>
        public void RefreshPresentation(TaskItem task)
        {
            try
            {
                if (task.Presentation != null)
                {
                    switch (task.Type)
                    {
                        // MOR and milestone presentations are not refreshed when they already
                        // exist.
                        case TaskType.MOR:
                        case TaskType.Milestone:
                            break;

                        case TaskType.Operation:
                            {
                                // Without a content block of the PresResources type there is
                                // nothing to refresh, so the method returns early.
                                PresentationContent cont = task.Presentation.Content.FirstOrDefault(p => p.ContentType == PresResources);
                                if (cont == null)
                                {
                                    return;
                                }
                                // The resource rows are rebuilt from scratch from the non-labour
                                // children. Item IDs are "1" for the code, "2" for the resource
                                // name and "3" for the translated resource type, and each child
                                // must have at least one assignment.
                                cont.Rows = new List<PresentationRow>();
                                foreach (var resTask in task.Childs.Where(p => p.ResourceType != ResourceType.Labour))
                                {
                                    PresentationRow row = new PresentationRow();
                                    row.Row.Add(new PresentationItem() { ID = "1", Text = resTask.ResourceCode });
                                    Resource res = resTask.Assignments.First().ResourceItem as Resource;
                                    row.Row.Add(new PresentationItem() { ID = "2", Text = res.ResourceName });
                                    row.Row.Add(new PresentationItem() { ID = "3", Text = GetTranslation(GetPath(res.RscType.ToString())) });
                                    cont.Rows.Add(row);
                                }
                                break;
                            }
                        case TaskType.Resource:
                            {
                                // Only items "1" and "2" of the first row are updated, and each
                                // one only if it exists; the type item is not touched here.
                                PresentationContent cont = task.Presentation.Content.FirstOrDefault(p => p.ContentType == PresResources);
                                if (cont == null)
                                {
                                    return;
                                }
                                // The content block is assumed to hold at least one row, because
                                // row is used without a null check.
                                PresentationRow row = cont.Rows.FirstOrDefault();
                                PresentationItem item = row.Row.FirstOrDefault(p => p.ID == "1");
                                if (item != null)
                                {
                                    item.Text = task.ResourceCode;
                                }
                                PresentationItem it2 = row.Row.FirstOrDefault(p => p.ID == "2");
                                if (it2 != null)
                                {
                                    it2.Text = (task.Assignments.First().ResourceItem as Resource).ResourceName;
                                }
                                break;
                            }
                    }
                }
                else
                {
                    switch (task.Type)
                    {
                        case TaskType.MOR:
                            {
                                // Exchange data is taken from the task itself for an MOR, from the
                                // parent for an Operation, and from the grandparent for a
                                // Resource.
                                ManufacturingOrder mor = (ManufacturingOrder)task.ExchangeData;
                                task.Presentation = BuildPresentation(mor, task);
                            }
                            break;
                        case TaskType.Operation:
                            {
                                ManufacturingOrder mor = (ManufacturingOrder)task.Parent.ExchangeData;
                                ManufacturingOrderOperation mo = (ManufacturingOrderOperation)task.ExchangeData;
                                task.Presentation = BulidPresentation(mor, mo, task);
                            }

                            break;
                        case TaskType.Resource:
                            {
                                ManufacturingOrder mor = (ManufacturingOrder)task.Parent.Parent.ExchangeData;
                                ManufacturingOrderResources mo = (ManufacturingOrderResources)task.ExchangeData;
                                task.Presentation = BulidPresentation(mor, mo, task);
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user but not rethrown, so the presentation
                // may be left half updated.
                ExceptionHanlder.AddErrorToEventLog("Refresh Presentation", ex);
                MessageBox.Show("Refresh Presentation Exception occured", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Rescheduling needs an unfrozen task outside a whole-order lock, and a machine to act on.
        /// The machine is the task itself when it is a Machine or Subcontractor; otherwise it is
        /// the first Machine among its related tools.
        /// </summary>
        public bool CanReschedule(Object param)
        {
            TaskItem task = param as TaskItem;
            if (task == null)
            {
                return false;
            }
            if (task.Freeze || task.LockWholeMO)
          { 
                return false;
            }
            TaskItem machine = (task.ResourceType == ResourceType.Machine || task.ResourceType == ResourceType.Subcontractor) ? task : task.RelatedTools.FirstOrDefault(p => p.ResourceType == ResourceType.Machine) as TaskItem;
            if (machine == null)
            {
                return false;
            }
            if(machine.Freeze || task.LockWholeMO)
            { 
                return false;
            }
            // The owning manufacturing order must allow rescheduling and the machine's status must
            // be Optimized; for example, a machine task that is not Optimized returns false.
            return (GetTaskParent(task, TaskType.MOR).ExchangeData as ManufacturingOrder).CanReschedule &&
                  (machine.ExchangeData as IResourceTask).Status == TaskStatus.Optimized;
        }

        public bool CanMove(Object param)
        {
            TaskItem task = param as TaskItem;
            if (task == null)
            {
                return false;
            }
            // Movability is decided by TaskItem.CanMove with the UpdateStart role.
            return task.CanMove(ProcessForceDragRole.UpdateStart);
        }
        public bool CanDevideResources(Object param)
        {
            TaskItem task = param as TaskItem;
            if (task == null)
            {
                return false;
            }
            // Dividing resources uses the same check as moving: CanMove with UpdateStart.
            return task.CanMove(ProcessForceDragRole.UpdateStart);
        }
        /// <summary>
        /// The parameter is not used; the check runs over every selected task in Tasks.
        /// </summary>
        public bool CanAlternateResources(Object param)
        {
            if (Tasks == null)
            {
                return false;
            }
            var selectedTasks = Tasks.Where(p => p.IsSelected);
            // No selection gives false, and one task that cannot move with UpdateStart is enough
            // to make the whole command unavailable.
            if (selectedTasks == null || !selectedTasks.Any())
            {
                return false;
            }
            foreach (var taskIPF in selectedTasks)
            {
                var task = taskIPF as TaskItem;
                if (!task.CanMove(ProcessForceDragRole.UpdateStart))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The same all-or-nothing rule as above, applied to the tasks wrapped in the given planned
        /// items.
        /// </summary>
        public bool CanAlternateResources(List<PlannedItem> selectedTasks)
        {
            if (selectedTasks == null || !selectedTasks.Any())
            {
                return false;
            }
            foreach (var plannedItem in selectedTasks)
            {
                var task = plannedItem.Item as TaskItem;
                if (!task.CanMove(ProcessForceDragRole.UpdateStart))
                {
                    return false;
                }
            }
            return true;
        }
        private bool CanExtendWork(Object param)
        {
            TaskItem task = param as TaskItem;
            if (task == null)
            {
                return false;
            }
            // Extending work is checked with the UpdateRun role, unlike the other commands here,
            // which use UpdateStart.
            return task.CanMove(ProcessForceDragRole.UpdateRun);
        }

        #endregion H03 Public Data
    }
}
