/*
 * Loads a scheduling data package into the Gantt model, either in full or as an update of orders
 * onto the resources already loaded. The full load sets number-format defaults and turns each
 * package resource into a Resource entity keyed by its code. It then hands that map to
 * LoadMORToChart for every manufacturing order and adds one maintenance task per known resource of
 * each maintenance order. Next it links advanced order relations as finish-start predecessors, and
 * only then builds the resource and task managers that the chart and sort managers depend on. Both
 * load paths run under lock(this) and log exceptions rather than rethrowing them.
 */
using CylaLia.ProcessForce.API.Scheduling.Gantt;
using CylaLia.ProcessForce.Gantt.NEW.Data;
using CylaLia.ProcessForce.Gantt.NEW.Data.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.ui.Helpers;
using CylaLia.ProcessForce.Scheduling.Task;
using DlhSoft.Windows.Data;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public partial class GantModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Full load. The order matters: the resource map must exist before orders and maintenance
        /// tasks can be assigned to it, relations need all order tasks already in Tasks, and the
        /// managers are built last so they see the complete lists.
        /// </summary>
        private void LoadSchedulingPackageBackGroundHistoricalData()
        {
            try
            {
                // Locks the same object as LoadSchedulingUpdatePackageBackGroundHistoricalData, so
                // a full load and an update never interleave.
                lock (this)
                {
                    NormalizationData = SchedulingPackage.NormalizationData;
                    // Empty separators fall back to a space for thousands and a dot for decimals.
                    ThousendSeparator = string.IsNullOrEmpty(SchedulingPackage.ThousendSeparator) ? " " : SchedulingPackage.ThousendSeparator;
                    DecimalSeparator = string.IsNullOrEmpty(SchedulingPackage.DecimalSeparator) ? "." : SchedulingPackage.DecimalSeparator;
                    // A package value of 0 is treated as unset and becomes 2, so the package
                    // cannot select zero decimal places.
                    DecimalPlaces = SchedulingPackage.DecimalPlaces == 0 ? 2 : SchedulingPackage.DecimalPlaces;
                    Relations.Clear();
                    Dictionary<string, Resource> entityResources = new Dictionary<string, Resource>();
                    // Resources are added in ResourceCode order. Dictionary.Add throws on a
                    // duplicate code, which the outer catch logs, ending the whole load at that
                    // point.
                    foreach (var item in SchedulingPackage.Resources.OrderBy(p => p.ResourceCode))
                    {
                        var code = item.ResourceCode;
                        var resource = GetResourceEntity(item);
                        entityResources.Add(code, resource);
                        Resources.Add(resource);
                    }
                    // morPos starts at 1, and each LoadMORToChart call returns the position the
                    // next order continues from.
                    morPos = 1;
                    foreach (var item in SchedulingPackage.ManufacturingOrders)
                    {
                        morPos = LoadMORToChart(entityResources, item);
                    }
                    #region Mantenance

                    #region Create Mantenance

                    // Each maintenance order becomes one task per listed resource code that exists
                    // in the map; unknown codes are skipped. The effort is EndTime minus
                    // StartTime, so 08:00 to 12:30 gives 4h30. The per-order try/catch logs a
                    // failing order and carries on with the next one.
                    foreach (var item in SchedulingPackage.MaintenanceOrders)
                    {
                        try
                        {
                            foreach (var code in item.ResourcesCodes)
                            {
                                if (!entityResources.ContainsKey(code))
                                    continue;
                                var res = new TaskItem();
                                res.Type = TaskType.MaintenanceOrder;
                                res.QueueStartTime = item.StartTime;
                                res.Start = item.StartTime;
                                res.Effort = item.EndTime - item.StartTime;
                                res.StockEndTime = item.EndTime;
                                res.Schedule = Schedule.Continuous;
                                res.Assignments.Add(new AssigmentItem() { ResourceItem = entityResources[code] });
                                Tasks.Add(res);
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHanlder.AddErrorToEventLog(ex.Message, ex);
                        }
                    }

                    #endregion

                    #endregion

                    #region Advanced Relations

                    // Only manufacturing orders, their fake variant and orders can be relation
                    // parents. IDs are compared as strings. For a relation with parent 10 and
                    // child 7, task 10 gets task 7 as a FinishStart predecessor with zero lag, and
                    // 7's exchange data lists 10 among its Sucessors.
                    foreach (var item in Tasks.Where(p => ((TaskItem)p).Type == TaskType.ManufacturingOrder || ((TaskItem)p).Type == TaskType.ManufacturingOrderFake || p.Type == TaskType.Order).ToList())
                    {
                        foreach (var relation in SchedulingPackage.AdvancedMorRelations.Where(p => p.parent.ToString() == item.ID.ToString()).ToList())
                        {
                            // A relation is skipped unless its child is present as a
                            // ManufacturingOrder task, which is what makes the First() call below
                            // safe to use.
                            if (!Tasks.Any(p => p.ID.ToString() == relation.child.ToString() && p.Type == TaskType.ManufacturingOrder))
                                continue;
                            // The existing predecessors are copied into a new list that is
                            // assigned back, so earlier links are kept and the new one is
                            // appended.
                            var predList = item.Predecessors == null ? new List<IPredecessorItem>() : item.Predecessors.ToList();
                            predList.Add(new PredecessorsItem() { TaskItem = Tasks.Where(p => p.ID.ToString() == relation.child.ToString() && p.Type == TaskType.ManufacturingOrder).First(), Lag = TimeSpan.Zero, DependencyType = DependencyType.FinishStart });
                            item.Predecessors = predList;
                            ((IManufacturingOrderTask)item.ExchangeData).Predacessor = predList.Select(p => (IManufacturingOrderTask)((IPFTaskItem)p.TaskItem).ExchangeData).ToList();
                            // Every order in the rebuilt predecessor list gets this order's
                            // exchange data added to its Sucessors, and the list is created first
                            // when it is null.
                            foreach (var sucessor in ((IManufacturingOrderTask)item.ExchangeData).Predacessor)
                            {
                                if (sucessor.Sucessors == null)
                                    sucessor.Sucessors = new List<IManufacturingOrderTask>();
                                sucessor.Sucessors.Add((IManufacturingOrderTask)item.ExchangeData);
                            }
                        }
                    }

                    #endregion

                    // Resources and their assignable counterparts are both shown through the same
                    // Filter.
                    ResourceManager = new ResourceManager(Resources);
                    ResourceManager.VisibilityFilter = Filter;
                    TaskManager = new TaskManager(Tasks, ResourceManager, Schedule.Standard, false);
                    // The task filter casts directly to IPFTaskItem, so a null entry returns
                    // false, but an item of any other type would throw. Only the listed task types
                    // are visible.
                    TaskManager.VisibilityFilter = (p) =>
                    {
                        var task = (IPFTaskItem)p;
                        if (task == null)
                            return false;
                        return task.Type == TaskType.MaintenanceOrder || task.Type == TaskType.Order || task.Type == TaskType.ManufacturingOrder || task.Type == TaskType.Operation || task.Type == TaskType.Resource || task.Type == TaskType.ManufacturingOrderFake;
                    };
                    TaskManager.AssignableResourceManager.VisibilityFilter = Filter;
                    TaskManager.AreEffortValueConstraintsEnabled = false;

                    // The resource chart is initialised and the sort managers are wired only after
                    // ResourceManager exists, because PropagateResources walks
                    // ResourceManager.Resources.
                    ResourceChart.InitDataFromGant();
                    PropagateResources();

                    // Clears the Changed flag on loaded orders and operations, so values that came
                    // straight from the package do not count as edits.
                    MarkTasksAsNotChanged();

                    // Package warnings are shown only when the text is non-empty; otherwise the
                    // current warning state is left as it is.
                    if (!string.IsNullOrEmpty(SchedulingPackage.WarningInformations))
                    {
                        WarningMessage = SchedulingPackage.WarningInformations;
                        WarningMessageVisible = true;
                    }
                    // Reached only when nothing above threw; a failed load leaves
                    // WaitForPropertyChange untouched.
                    WaitForPropertyChange = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("LoadScheduling", ex);
            }
        }
        /// <summary>
        /// Builds a Resource from a package resource. For each additional data entry it creates a
        /// string search field whose getter reads the value with the same name from a task's
        /// ManufacturingOrderResources exchange data. The getter returns an empty string when the
        /// task, the exchange data, the data list, the entry or its value is missing. These fields
        /// are passed to the TaskSortManager together with SerchPossibilities.
        /// </summary>
        private Resource GetResourceEntity(EResource item)
        {
            Resource res = new Resource();
            List<ITaskFieldSerchType> actData = new List<ITaskFieldSerchType>();

            if (item.AdditionalData != null)
            {
                res.AdditionalData = new ObservableCollection<AdditionalResourceData>(item.AdditionalData);
                foreach (var data in item.AdditionalData)
                {
                    ITaskFieldSerchType actField = new StringTaskFieldSertType() { PropertyName = data.Name, PropertyDescription = data.Name, GetValue = (a) =>
                    {
                        if (a == null)
                            return string.Empty;
                        ManufacturingOrderResources resd = a.ExchangeData as ManufacturingOrderResources;
                        if (resd == null || resd.AdditionalTaskData == null)
                            return string.Empty;
                        var retVal = resd.AdditionalTaskData.FirstOrDefault(p => p.Name == data.Name);
                        if (retVal == null || retVal.Value == null)
                            return string.Empty;
                        return retVal.Value.ToString();
                    } };
                    actData.Add(actField);
                }
            }

            res.ResourceName = item.ResourceName;
            res.SortManager = new TaskSortManager(SerchPossibilities, actData);
            res.ResourceCode = item.ResourceCode;
            res.InfiniteResource = item.InfiniteResource;
            res.AvailableResources = item.AvailableResources;
            res.Linfo1 = item.InfoLabel1;
            res.Linfo2 = item.InfoLabel2;
            res.Linfo3 = item.InfoLabel3;
            res.Linfo4 = item.InfoLabel4;
            res.Linfo5 = item.InfoLabel5;
            res.Linfo6 = item.InfoLabel6;
            res.Linfo7 = item.InfoLabel7;
            res.Linfo8 = item.InfoLabel8;
            res.Info1 = item.Info1;
            res.Info2 = item.Info2;
            res.Info3 = item.Info3;
            res.Info4 = item.Info4;
            res.Info5 = item.Info5;
            res.Info6 = item.Info6;
            res.Info7 = item.Info7;
            res.Info8 = item.Info8;
            res.InfoActive1 = item.InfoActive1;
            res.InfoActive2 = item.InfoActive2;
            res.InfoActive3 = item.InfoActive3;
            res.InfoActive4 = item.InfoActive4;
            res.InfoActive5 = item.InfoActive5;
            res.InfoActive6 = item.InfoActive6;
            res.InfoActive7 = item.InfoActive7;
            res.InfoActive8 = item.InfoActive8;
            res.GroupCode = item.ResourceGroupCode;
            res.GroupName = item.ResourceGroupName;
            #region Resource Type

            // RscType keeps the raw enum value, while ResourceType holds the translated display
            // text looked up through the path built from the enum name.
            res.RscType = item.ResourceType;
            res.ResourceType = GetTranslation(GetPath(item.ResourceType.ToString()));

            #endregion
            res.ResourceCallendar = new Callendar(item.Callendar);
            // Saved sort settings are applied only after SortManager has been created. A failure
            // while loading them is swallowed, so the resource is still returned with the sort
            // manager's default state.
            if (!string.IsNullOrEmpty(item.SortSettings))
            {
                try
                {

                    res.SortManager.LoadLoadSettings(item.SortSettings);
                }
                catch { }
            }

            return res;
        }

        /// <summary>
        /// Only ManufacturingOrder and Operation tasks are reset; other types keep their Changed
        /// value.
        /// </summary>
        internal void MarkTasksAsNotChanged()
        {
            foreach (var item in Tasks.Where(p => p.Type == TaskType.ManufacturingOrder || p.Type == TaskType.Operation))
            {
                (item as TaskItem).Changed = false;
            }
        }

        /// <summary>
        /// Adds the orders of a later package to the existing resources. morPos is not reset, so
        /// positions continue from the previous load. Relations are read from the stored
        /// SchedulingPackage, not from the package argument. This path does not rebuild the
        /// managers or reset the Changed flags.
        /// </summary>
        public void LoadSchedulingUpdatePackageBackGroundHistoricalData(SchedulingDataPackage package)
        {
            try
            {
                lock (this)
                {
                    // The map is rebuilt from Resources that are already loaded; a duplicate
                    // ResourceCode throws and is logged by the outer catch.
                    Dictionary<string, Resource> entityResources = new Dictionary<string, Resource>();
                    foreach (var item in Resources)
                    {
                        entityResources.Add(item.ResourceCode, item);
                    }
                    foreach (var item in package.ManufacturingOrders)
                    {
                        morPos = LoadMORToChart(entityResources, item);
                    }
                    #region Advanced Relations

                    // Runs over all matching tasks, including those from earlier loads, using the
                    // same linking steps as the full load.
                    foreach (var item in Tasks.Where(p => ((TaskItem)p).Type == TaskType.ManufacturingOrder || ((TaskItem)p).Type == TaskType.ManufacturingOrderFake || p.Type == TaskType.Order).ToList())
                    {
                        foreach (var relation in SchedulingPackage.AdvancedMorRelations.Where(p => p.parent.ToString() == item.ID.ToString()).ToList())
                        {
                            if (!Tasks.Any(p => p.ID.ToString() == relation.child.ToString() && p.Type == TaskType.ManufacturingOrder))
                                continue;
                            var predList = item.Predecessors == null ? new List<IPredecessorItem>() : item.Predecessors.ToList();
                            predList.Add(new PredecessorsItem() { TaskItem = Tasks.Where(p => p.ID.ToString() == relation.child.ToString() && p.Type == TaskType.ManufacturingOrder).First(), Lag = TimeSpan.Zero, DependencyType = DependencyType.FinishStart });
                            item.Predecessors = predList;
                            ((IManufacturingOrderTask)item.ExchangeData).Predacessor = predList.Select(p => (IManufacturingOrderTask)((IPFTaskItem)p.TaskItem).ExchangeData).ToList();
                            foreach (var sucessor in ((IManufacturingOrderTask)item.ExchangeData).Predacessor)
                            {
                                if (sucessor.Sucessors == null)
                                    sucessor.Sucessors = new List<IManufacturingOrderTask>();
                                sucessor.Sucessors.Add((IManufacturingOrderTask)item.ExchangeData);
                            }
                        }
                    }

                    #endregion
                }
            }
            catch (Exception ex)
            {
                ExceptionHanlder.AddErrorToEventLog("LoadScheduling", ex);
            }
        }

        /// <summary>
        /// Each manager entry wraps a loaded Resource. Its sort manager is given the manager entry
        /// and then refreshes its search possibilities, so it must run after ResourceManager has
        /// been created.
        /// </summary>
        private void PropagateResources()
        {
            foreach (var item in ResourceManager.Resources)
            {
                var resIte = item.Item as Resource;
                resIte.SortManager.ResourceEntity = item;
                resIte.SortManager.RefreschPossibilities();
            }
        }

        /// <summary>
        /// Builds an operation row one level under its order, flagged as historical. The content is
        /// "name(sequence)", for example "Cutting(20)". Effort is zero, and the start may range
        /// from one year before today up to an unbounded end.
        /// </summary>
        TaskItem CreateHistoricalOperation(ManufacturingOrderOperation hitOper, int operPos)
        {
            return new TaskItem()
            {
                HistoricalData = true,
                Position = operPos,
                LineNum = hitOper.LineNum,
                Indentation = 1,
                Content = $"{hitOper.OperationName}({hitOper.OperationSequence})",
                Type = TaskType.Operation,
                Effort = TimeSpan.Zero,
                ExchangeData = hitOper,
                Code = hitOper.OperationCode,
                Name = hitOper.OperationName,
                Hash = hitOper.Hash,
                MinStart = DateTime.Today.AddYears(-1),
                MaxStart = DateTime.MaxValue,
                OverlayValue = hitOper.OverrideValue,
                ID = hitOper.OperationID,
                OverlayID = hitOper.OperationOverrideID,
                Sequence = hitOper.OperationSequence,
                OperationQuantity = hitOper.OperationQuantity,
                AdvancedRelationType = hitOper.RelationType,
                hasAdvancedReations = hitOper.HasAdvancedRelation

            };

        }

        /// <summary>
        /// Builds a resource row two levels deep under an operation, flagged as historical. Effort
        /// is setup plus run time, so 30 min setup and 2 h run give 2h30, with setup and run also
        /// kept separately. Rate and RunRate both come from RunRateType, and Ratio takes RunValue.
        /// </summary>
        TaskItem CreateNewResource(ManufacturingOrderResources eresource, int operPos)
        {
            var curRes = new TaskItem();
            curRes.Position = operPos;
            curRes.HistoricalData = true;
            curRes.Code = eresource.ResourceCode;
            curRes.ResourceCode = eresource.ResourceCode;
            curRes.Remarks = eresource.Remarks;
            curRes.Content = eresource.ResourceName;
            curRes.Name = eresource.ResourceName;
            curRes.QuantityPerResource = eresource.Quantity;
            curRes.Start = eresource.SetupStartTime; //ustawione na sztywno poczatek operacji
            curRes.Effort = eresource.SetupTime + eresource.RunTime;
            curRes.Rate = eresource.RunRateType;
            curRes.RunRate = eresource.RunRateType;
            curRes.CycleCap = eresource.CycleCapacity;
            curRes.HasCycles = eresource.HasCycles;
            curRes.RunValue = eresource.RunValue;
            curRes.NumberOfResources = eresource.NumberOfResources;
            curRes.Ratio = eresource.RunValue;
            curRes.Indentation = 2;
            curRes.Type = TaskType.Resource;
            curRes.SetupEffort = eresource.SetupTime;
            curRes.QueueDuration = eresource.QueueTime;
            curRes.QueueStartTime = eresource.QueueStartTime;
            curRes.StockDuration = eresource.StockTime;
            curRes.RunStartTime = eresource.RunStartTime;
            curRes.MinStart = DateTime.Today.AddYears(-1);
            curRes.MaxStart = DateTime.MaxValue;
            curRes.RunEffort = eresource.RunTime;
            curRes.StockEndTime = eresource.StockEndTime;
            curRes.ToolManagmentAffected = false;
            curRes.ExchangeData = eresource;
            curRes.Freeze = eresource.Freeze;
            curRes.MachineCode = eresource.MachineCode;
            curRes.SetupCompleatedEffort = TimeSpan.Zero;
            curRes.RunCompleatedEffort = TimeSpan.Zero;

            curRes.CompletedEffort = TimeSpan.Zero;
            curRes.ReceiptedQuantity = 0;
            if (eresource.ReceiptedQuantity == 0 && !eresource.HasCycles && (eresource.RunRateType == RateType.FixedHours || eresource.RunRateType == RateType.FixedMinutes || eresource.RunRateType == RateType.FixedSeconds))
                curRes.RunCompleatedEffort = TimeSpan.Zero;
            else
                curRes.RunCompleatedEffort = curRes.ComputeRunTimeSpan(eresource.ReceiptedQuantity);
            // The queue duration is the only completion figure copied from eresource. The other
            // completed efforts and ReceiptedQuantity end up as zero on the returned item.
            curRes.QueueCompleatedDuration = eresource.QueueCompleated;
            curRes.RunCompleatedEffort = TimeSpan.Zero;

            // The Active state is copied unchanged from the package resource.
            curRes.Active = eresource.Active;
            return curRes;
        }
    }
}
