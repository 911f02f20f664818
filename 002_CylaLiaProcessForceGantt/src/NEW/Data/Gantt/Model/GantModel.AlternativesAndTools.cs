/*
 * Handles the planning model's resource-level work: alternative-resource requests, turning a
 * manufacturing-order task tree back into order data, and adding or removing tools that share a
 * host task's time. Alternative-resource requests collect the parent operation's routing codes and
 * the resource's code and type into a parameter dictionary, which goes out as a pipe event message
 * to ServerName with Password. Tools are extra resource tasks placed under the same operation. The
 * host and all of its tools share one RelatedTools list and one Schedule, built by merging the
 * calendars of the resources involved. The Get*Parent helpers walk up Parent links to find the
 * enclosing operation or manufacturing-order task.
 */
using CylaLia.ProcessForce.Gantt.NEW.Data.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Data.Forms.Activities;
using CylaLia.ProcessForce.Gantt.NEW.Data.Forms.Messages;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Commands;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Paths;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Scheduling.Task;
using DlhSoft.Windows.Data;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using TaskItem = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.TaskItem;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the IDs of the given operation's predecessors, direct ones first and each
        /// followed by its own predecessors, found recursively. Nothing is deduplicated, so an
        /// operation reached along two paths is listed twice. The operation ID must exist in
        /// mor.OperationsData.
        /// </summary>
        private List<int> GetPredacessor(ManufacturingOrder mor, int operation)
        {
            var operationData = mor.OperationsData.FirstOrDefault(x => x.OperationID == operation);
            List<int> lista = new List<int>();
            foreach (var pre in operationData.Predacessors)
            {
                var code = ((ManufacturingOrderOperation)(pre)).OperationID;
                lista.Add(code);
                lista.AddRange(GetPredacessor(mor, code));
            }
            return lista;
        }

        /// <summary>
        /// Replaces the Resources, Tasks and Relations collections with empty ones before the new
        /// package is stored. The ResourceManager is rebuilt over the new Resources instance so it
        /// does not keep pointing at the old collection.
        /// </summary>
        public void LoadSchedulingPackage(SchedulingDataPackage package)
        {
            try
            {
                // LockedBySave stays true for the whole load, and the finally block sets it back
                // to false even when loading throws.
                LockedBySave = true;
                Resources = new TSObservableCollection<Gantt.Resources.Resource>();

                Tasks = new TSObservableCollection<IPFTaskItem>();
                ResourceManager = new DlhSoft.Windows.Data.ResourceManager(Resources);
                Relations = new System.Collections.ObjectModel.ObservableCollection<RelationInfo>();
                SchedulingPackage = package;
                LoadSchedulingPackageBackGroundHistoricalData();
                // RscPlanningModel is optional, so its basic data is only initialised when it
                // exists.
                if (RscPlanningModel != null)
                {
                    RscPlanningModel.InitializeBasicData();
                }

                ShortageManager.Initialize(package);
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("Loading Scheduling Package", ex);
                MessageBox.Show("Loading Scheduling Package", "", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            finally
            {
                LockedBySave = false;
            }
        }

        /// <summary>
        /// Climbs the Parent chain until it reaches a ManufacturingOrder task, then returns that
        /// task's ExchangeData. The item, or one of its ancestors, must be such a task.
        /// </summary>
        private ManufacturingOrder GetParentMor(IPFTaskItem item)
        {
            if (item.Type != TaskType.ManufacturingOrder)
                return GetParentMor(item.Parent);
            else
                return (ManufacturingOrder)item.ExchangeData;
        }

        /// <summary>
        /// Same walk as GetParentMor, but returns the manufacturing-order task itself rather than
        /// its exchange data.
        /// </summary>
        private IPFTaskItem GetParentMorTask(IPFTaskItem item)
        {
            if (item.Type != TaskType.ManufacturingOrder)
                return GetParentMorTask(item.Parent);
            else
                return item;
        }

        /// <summary>
        /// Climbs Parent links until it reaches an Operation task and returns its ExchangeData. For
        /// a resource task this is normally its direct parent.
        /// </summary>
        private ManufacturingOrderOperation GetParentOperation(IPFTaskItem item)
        {
            if (item.Type != TaskType.Operation)
                return GetParentOperation(item.Parent);
            else
                return (ManufacturingOrderOperation)item.ExchangeData;
        }

        /// <summary>
        /// Same walk as GetParentOperation, but returns the operation task rather than its exchange
        /// data.
        /// </summary>
        private IPFTaskItem GetParentOperationTask(IPFTaskItem item)
        {
            if (item.Type != TaskType.Operation)
                return GetParentOperationTask(item.Parent);
            else
                return item;
        }

        /// <summary>
        /// Deserializes a whole SchedulingDataPackage from a fixed file path and keeps only its
        /// AlternativeResources. The item argument is not read.
        /// </summary>
        public void SetAlternativeResourcesFromFile(IPFTaskItem item)
        {
            using (System.IO.StreamReader streamReader = new System.IO.StreamReader(@"c:\schdata.xml"))
            {
                var schedulingPackage = SchedulingDataPackage.Deserialize(streamReader.BaseStream);
                this.AlternativeResources = schedulingPackage.AlternativeResources.ToArray();
            }
        }

        /// <summary>
        /// Builds the same routing and resource keys that SetAlternativeResources(item) puts into
        /// its message, but returns them instead of sending them. TakeTools is always false here,
        /// so related tools are always listed.
        /// </summary>
        public Dictionary<string, object> GetDictionaryParamForAlternatives(IPFTaskItem item)
        {
            var parentOperation = GetParentOperation(item);
            Dictionary<string, object> paramDict = new Dictionary<string, object>();
            var exchdata = (ManufacturingOrderResources)item.ExchangeData;
            paramDict.Add("U_BomCode", parentOperation.BaseMorCode);
            paramDict.Add("U_RevCode", parentOperation.BaseRevCode);
            paramDict.Add("U_RtgOprCode", parentOperation.BaseRtgOprCode);
            paramDict.Add("U_RtgCode", parentOperation.BaseRtgCode);
            paramDict.Add("U_OprCode", parentOperation.OperationCode);
            paramDict.Add("U_RscCode", item.ResourceCode);
            paramDict.Add("TakeTools", false);
            // The resource type comes from the first assignment's resource. Machine maps to "M",
            // and every other type, Subcontractor included, maps to "T". The item needs at least
            // one assignment whose ResourceItem is a Resource.
            var scheduleTypehelper = item.Assignments.First().ResourceItem as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
            string type = scheduleTypehelper.RscType == ResourceType.Machine ? "M" : "T";
            paramDict.Add("U_RscType", type);
            paramDict.Add("FormUID", FormUID);
            int i = 0;
            // Each related tool's code is added under a numbered key notAlt0, notAlt1 and so on.
            // RelatedTools includes the host task itself, so the item's own code is listed too.
            if (item.RelatedTools != null)
                foreach (var task in item.RelatedTools)
                {
                    paramDict.Add("notAlt" + i.ToString(), task.ResourceCode);
                    i++;
                }

            return paramDict;
        }
        /// <summary>
        /// Sends a dictionary the caller has already prepared, using the "altResMulti" event type
        /// instead of the single-item GetAlternativeResources type. FormUID is added through
        /// Dictionary.Add, which throws if the key is already present.
        /// </summary>
        public void SetAlternativeResources(Dictionary<string, object> parameters)
        {
            CylaLia.Core.UI.PipeEvents.Message message = new CylaLia.Core.UI.PipeEvents.Message();
            message.Parameters = parameters;
            message.Parameters.Add("FormUID", FormUID);
            message.EventSender = GantActiveXSouceType;
            message.EventType = "altResMulti";
            CylaLia.Core.UI.PipeEvents.Client.EventClient.SendMessage(ServerName, Password, message);
        }

        public void SetAlternativeResources(IPFTaskItem item, bool TakeToolsToo = false)
        {
            try
            {
                // DraggingItem is stored before the message is sent, so the item being handled is
                // recorded while the request is outstanding.
                DraggingItem = item;
                ManufacturingOrderOperation mop = GetParentOperation(item);
                CylaLia.Core.UI.PipeEvents.Message message = new CylaLia.Core.UI.PipeEvents.Message();
                message.Parameters = new Dictionary<string, object>();
                var data = (ManufacturingOrderResources)item.ExchangeData;

                message.Parameters.Add("U_BomCode", mop.BaseMorCode);
                message.Parameters.Add("U_RevCode", mop.BaseRevCode);
                message.Parameters.Add("U_RtgOprCode", mop.BaseRtgOprCode);
                message.Parameters.Add("U_RtgCode", mop.BaseRtgCode);
                message.Parameters.Add("U_OprCode", mop.OperationCode);
                message.Parameters.Add("U_RscCode", item.ResourceCode);
                message.Parameters.Add("TakeTools", TakeToolsToo);
                var scheduleTypehelper = item.Assignments.First().ResourceItem as CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;
                string type = scheduleTypehelper.RscType == ResourceType.Machine ? "M" : "T";
                message.Parameters.Add("U_RscType", type);
                message.Parameters.Add("FormUID", FormUID);
                int i = 0;
                // Related tools are listed as notAlt keys only when tools are not requested. When
                // TakeToolsToo is true, no notAlt keys are sent.
                if (item.RelatedTools != null && TakeToolsToo == false)
                    foreach (var task in item.RelatedTools)
                    {
                        message.Parameters.Add("notAlt" + i.ToString(), task.ResourceCode);
                        i++;
                    }

                message.EventSender = GantActiveXSouceType;
                message.EventType = GetAlternativeResources;

                CylaLia.Core.UI.PipeEvents.Client.EventClient.SendMessage(ServerName, Password, message);
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("Model.SetAlternative", ex);
                MessageBox.Show("Exception occured", "", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }

        /// <summary>
        /// Builds a clone of the task's ManufacturingOrder, copies the task's status, priority,
        /// freeze flag and start into it, and then rebuilds its operation and resource lists from
        /// the child task tree.
        /// </summary>
        private ManufacturingOrder SaveMORWithCreatingNewInformations(TaskItem task)
        {
            ManufacturingOrder mor = (task.ExchangeData as ManufacturingOrder).Clone() as ManufacturingOrder;
            mor.Status = task.ManufacturingOrderStatus;
            mor.Prority = task.ManufacturingOrderPriority;
            mor.Freeze = task.LockWholeMO;
            mor.Start = task.Start;
            mor.OperationsData = new List<ManufacturingOrderOperation>();
            mor.Resources = new List<ManufacturingOrderResources>();

            foreach (TaskItem item in task.Childs)
            {
                // Non-historical operations are always written. A historical operation is written
                // only when its Hash is unique among the siblings. Example: children A(historical,
                // h1), B(historical, h1) and C(live, h2) produce only C's operation entry. The
                // resource loop below still runs for all three.
                if (!item.HistoricalData || task.Childs.Count(p => p.Hash == item.Hash) == 1)
                {
                    ManufacturingOrderOperation mopData = new ManufacturingOrderOperation();
                    mopData.OperationCode = item.Code.ToString();
                    mopData.OperationID = item.ID;
                    mopData.OperationSequence = item.Sequence;
                    mopData.OperationStartTime = item.OperationMinQueueStartTime;
                    mopData.OperationEndDate = item.OperationMaxStockEndTime;
                    mopData.Hash = item.Hash;
                    mopData.HistoricalData = item.HistoricalData;
                    mor.OperationsData.Add(mopData);
                }

                foreach (var chitem in item.Childs)
                {
                    TaskItem resourceTask = (TaskItem)chitem;
                    ManufacturingOrderResources relatedResource;
                    // When the resource task already carries ManufacturingOrderResources, that
                    // same object is updated in place and added. Otherwise a new one is created
                    // and its type is looked up from the model's Resources.
                    relatedResource = resourceTask.ExchangeData as ManufacturingOrderResources;
                    if (relatedResource == null)
                    {
                        relatedResource = new ManufacturingOrderResources();
                        relatedResource.ResourceCode = resourceTask.ResourceCode;
                        {
                            // First throws if no resource with this code is loaded. Any
                            // ResourceType string other than "Machine" or "Subcontractor" is
                            // stored as Tool.
                            switch (this.Resources.First(p => p.ResourceCode == resourceTask.ResourceCode).ResourceType)
                            {
                                case "Machine":
                                    relatedResource.RscType = ResourceType.Machine;
                                    break;

                                case "Subcontractor":
                                    relatedResource.RscType = ResourceType.Subcontractor;
                                    break;

                                default:
                                    relatedResource.RscType = ResourceType.Tool;
                                    break;
                            }
                        }
                    }

                    relatedResource.MachineCode = resourceTask.MachineCode;
                    relatedResource.Freeze = resourceTask.Freeze;
                    relatedResource.QueueStartTime = resourceTask.QueueStartTime;
                    relatedResource.QueueTime = resourceTask.QueueDuration;
                    // The phase boundaries chain onto each other: queue end and setup start are
                    // both the task Start, setup end is the run start, and stock start is the run
                    // end.
                    relatedResource.QueueEndTime = resourceTask.Start;
                    relatedResource.SetupStartTime = resourceTask.Start;
                    relatedResource.SetupTime = resourceTask.SetupEffort;
                    relatedResource.SetupEndTime = resourceTask.RunStartTime;
                    relatedResource.RunStartTime = resourceTask.RunStartTime;
                    relatedResource.RunTime = resourceTask.RunEffort;
                    relatedResource.RunRateType = resourceTask.RunRate;
                    relatedResource.NumberOfResources = resourceTask.NumberOfResources;
                    relatedResource.RunValue = resourceTask.RunValue;
                    relatedResource.RunEndTime = resourceTask.RunEndTime;
                    relatedResource.StockStartTime = resourceTask.RunEndTime;
                    relatedResource.HistoricalData = resourceTask.HistoricalData;
                    relatedResource.Quantity = resourceTask.QuantityPerResource;
                    // Created and the related-tool fields are copied from the task's exchange data
                    // when it exists. A newly created entry keeps the defaults these fields have
                    // after construction.
                    if (resourceTask.ExchangeData is ManufacturingOrderResources)
                    {
                        relatedResource.Created = (resourceTask.ExchangeData as ManufacturingOrderResources).Created;
                        relatedResource.RelatedToolsGroup = (resourceTask.ExchangeData as ManufacturingOrderResources).RelatedToolsGroup;
                        relatedResource.RelatedTooool = (resourceTask.ExchangeData as ManufacturingOrderResources).RelatedTooool;
                    }
                    relatedResource.StockTime = resourceTask.StockDuration;
                    // Stock end is run end plus stock duration. For example, a run ending at 10:00
                    // with 2 hours of stock gives 12:00.
                    relatedResource.StockEndTime = resourceTask.RunEndTime + resourceTask.StockDuration;
                    mor.Resources.Add(relatedResource);
                }
            }

            return mor;
        }

        /// <summary>
        /// Returns true for every parameter, so it never blocks adding a resource.
        /// </summary>
        private bool CanAddResouce(object param)
        {
            return true;
        }

        /// <summary>
        /// Removes the tool from the RelatedTools and Sisters lists first. Those lists are shared
        /// by reference across the tool group, so every member sees the change, and the removed
        /// tool's calendar is left out of the rebuilt schedule.
        /// </summary>
        internal void RemoveTool(TaskItem taskToRemove)
        {
            taskToRemove.RelatedTools.Remove(taskToRemove);
            taskToRemove.Sisters.Remove(taskToRemove);
            List<Callendar> callendarsGroup = new List<Callendar>();
            // Resources whose code is not found in the model add no calendar and are skipped.
            foreach (var item in taskToRemove.RelatedTools)
            {
                var resource = this.Resources.FirstOrDefault(p => p.ResourceCode == item.ResourceCode);
                if (resource != null)
                {
                    callendarsGroup.Add(resource.ResourceCallendar);
                }
            }
            // The remaining tools get a fresh "Multi" schedule whose day provider merges all of
            // their calendars. The group therefore keeps working only in time that the combined
            // calendars allow.
            Callendar groupedCallendar = new Callendar(callendarsGroup);

            var multiSchedule = new Schedule("Multi", groupedCallendar.DayProvider);
            foreach (ITaskItem item in taskToRemove.RelatedTools)
            {
                item.Schedule = multiSchedule;
            }
            // The task is detached from its parent's children and from the flat Tasks list, so it
            // leaves both the tree and the chart rows.
            if (taskToRemove.Parent != null)
                taskToRemove.Parent.Childs.Remove(taskToRemove);
            Tasks.Remove(taskToRemove);
        }

        /// <summary>
        /// Creates a tool resource task next to taskToAddOn under the same operation. It copies the
        /// host's quantities, cycles, run rate and efforts, and shares its Sisters list and
        /// RelatedTools group. Returns the new task after it has been inserted into Tasks.
        /// </summary>
        internal TaskItem AddTool(TaskItem taskToAddOn, CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning.AlternativeTool tool)
        {
            TaskItem newtask = new TaskItem();
            newtask.QuantityPerResource = 0;
            newtask.NumberOfResources = taskToAddOn.NumberOfResources;
            newtask.Active = true;
            newtask.Code = tool.PF_Resource.ResourceCode;
            newtask.CompletedEffort = TimeSpan.Zero;
            newtask.Content = tool.PF_Resource.ResourceName;
            newtask.HasCycles = taskToAddOn.HasCycles;
            newtask.CycleCap = taskToAddOn.CycleCap;
            newtask.Hash = Guid.NewGuid();
            newtask.Sisters = taskToAddOn.Sisters;
            newtask.ResourceType = tool.PF_Resource.RscType;
            newtask.RunRate = taskToAddOn.RunRate;
            newtask.RunValue = taskToAddOn.RunValue;

            newtask.Indentation = taskToAddOn.Indentation;

            newtask.ResourceCode = tool.PF_Resource.ResourceCode;

            newtask.SetupCompleatedEffort = TimeSpan.Zero;
            newtask.StockDuration = TimeSpan.Zero;

            newtask.Type = TaskType.Resource;
            newtask.Assignments = new List<IAssignmentItem>();
            newtask.Locked = false;
            newtask.ExceededRequiredDate = taskToAddOn.ExceededRequiredDate;

            var assigmentItem = new AssigmentItem();
            // The assignment points at the model resource whose code matches the tool. It is null
            // if that resource is not loaded.
            assigmentItem.ResourceItem = Resources.FirstOrDefault(p => p.ResourceCode == newtask.Code.ToString());
            ((List<IAssignmentItem>)newtask.Assignments).Add(assigmentItem);
            newtask.ToolManagmentAffected = true;
            // Parent must be set before GetParentMor(newtask) further down, because that walk
            // starts from the new task's parent.
            newtask.Parent = taskToAddOn.Parent;
            newtask.RunEffort = TimeSpan.Zero;
            newtask.Childs = new List<IPFTaskItem>();
            newtask.Effort = taskToAddOn.SetupEffort;
            newtask.Start = taskToAddOn.RunEndTime;
            newtask.Parent.Childs.Add(newtask);
            newtask.UpdateTieSpanAfterQtyChanging = true;

            newtask.SetupEffort = taskToAddOn.SetupEffort;
            newtask.RunEffort = TimeSpan.Zero;
            newtask.MachineCode = taskToAddOn.MachineCode;
            // MachineCode ends up as the host task's ResourceCode, which ties the tool to the
            // resource it supports.
            newtask.MachineCode = taskToAddOn.ResourceCode;
            newtask.RunEffort = taskToAddOn.RunEffort;
            newtask.SetupEffort = taskToAddOn.SetupEffort;
            newtask.Effort = taskToAddOn.Effort;
            newtask.Effort = taskToAddOn.SetupEffort;
            // The tool gets a clone of the host's ManufacturingOrderResources, marked Created.
            // When the order is saved, this clone is reused and updated in place by
            // SaveMORWithCreatingNewInformations.
            newtask.ExchangeData = ManufacturingOrderResources.Clone(taskToAddOn.ExchangeData as ManufacturingOrderResources);

            (newtask.ExchangeData as ManufacturingOrderResources).Created = true;
            var morTask = GetParentMor(newtask);
            newtask.Presentation = BulidPresentation(morTask, newtask.ExchangeData as ManufacturingOrderResources, newtask);

            // The first tool added to a host creates the group list with the host as its first
            // member. Every later tool appends to that same list instance, and each member's
            // RelatedTools refers to it.
            if (taskToAddOn.RelatedTools == null)
            {
                taskToAddOn.RelatedTools = new List<IPFTaskItem>();
                taskToAddOn.RelatedTools.Add(taskToAddOn);
                taskToAddOn.ToolManagmentAffected = true;
            }
            taskToAddOn.RelatedTools.Add(newtask);
            newtask.RelatedTools = taskToAddOn.RelatedTools;

            // Merges the calendars of every group member, host included, into one Callendar.
            // Members whose resource is missing are skipped, as in RemoveTool.
            List<Callendar> callendarsGroup = new List<Callendar>();
            foreach (var i in newtask.RelatedTools)
            {
                var resource = this.Resources.FirstOrDefault(p => p.ResourceCode == i.ResourceCode);
                if (resource != null)
                {
                    callendarsGroup.Add(resource.ResourceCallendar);
                }
            }
            Callendar groupedCallendar = new Callendar(callendarsGroup);

            var multiSchedule = new Schedule("Multi", groupedCallendar.DayProvider);
            // All members, host included, are switched to the shared "Multi" schedule. Tool-type
            // members then have Effort assigned again after the schedule change.
            foreach (IPFTaskItem item in newtask.RelatedTools)
            {
                item.Schedule = multiSchedule;
                if (item.ResourceType == ResourceType.Tool)
                {
                    item.Effort = item.Effort;
                }
            }

            // Start is first set to the host's RunEndTime during setup and is finally aligned with
            // the host's Start, so tool and host begin together.
            newtask.Start = taskToAddOn.Start;
            // The new task is inserted directly after its host in Tasks, so it appears in the row
            // below the host.
            var index = Tasks.IndexOf(taskToAddOn);
            Tasks.Insert(index + 1, newtask);
            return newtask;
        }
    }
}
