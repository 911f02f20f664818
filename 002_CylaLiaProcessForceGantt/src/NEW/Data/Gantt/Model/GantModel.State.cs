using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Controls;
using CylaLia.ProcessForce.Gantt.NEW.Data.Collections;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model.Commands;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.UI.Base;
using DlhSoft.Windows.Data;
using Resource = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    /// <summary>
    /// The model's state: the loaded package, its tasks and resources with their managers, the
    /// relations drawn between orders, the host connection (form, event server) and the view's
    /// settings; and the model's helpers for filters, relations, locks and resource settings.
    /// </summary>
    public partial class GantModel
    {
        /// <summary>Sender name of the chart's messages to the add-on.</summary>
        public const string GantActiveXSouceType = "GanttXControl";

        /// <summary>Event type of the request for a resource's alternatives.</summary>
        public const string GetAlternativeResources = "AtlRes";

        /// <summary>Event type that saves a resource's sort settings.</summary>
        public const string SaveRscSort = "SaveRscSort";

        /// <summary>Kinds (and translation keys) of the detail panels.</summary>
        public const string PresMOR = "MOR";
        public const string PresItems = "Items";
        public const string PresSalesOrders = "SalesOrders";
        public const string PresOperations = "Operations";
        public const string PresResources = "Resources";

        /// <summary>The model of the open resource planning board and the active view, for tasks that have no model at hand.</summary>
        public static ResourcePlanningModel staticRscPlanningModel;
        public static ActiveView staticCurrentState;

        /// <summary>Position of the next order row while the package is loaded.</summary>
        private int morPos;

        private TSObservableCollection<Resource> _resources = new TSObservableCollection<Resource>();
        private TSObservableCollection<IPFTaskItem> _tasks = new TSObservableCollection<IPFTaskItem>();
        private ResourceManager _resourceManager;
        private TaskManager _taskManager;
        private ObservableCollection<RelationInfo> _relations = new ObservableCollection<RelationInfo>();
        private ResourcePlanningModel _rscPlanningModel;
        private ActiveView _currentState;
        private TimeScaleType _timeScale;
        private bool _isResourceInformationVisible;
        private bool _isRscPlanningBoardVisible;
        private bool _assignmentsChanged;
        private bool _warningMessageVisible;
        private string _warningMessage;
        private string _formStatus;

        public TSObservableCollection<Resource> Resources
        {
            get { return _resources; }
            set { _resources = value; OnPropertyChanged("Resources"); }
        }

        public TSObservableCollection<IPFTaskItem> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; OnPropertyChanged("Tasks"); }
        }

        public ResourceManager ResourceManager
        {
            get { return _resourceManager; }
            set { _resourceManager = value; OnPropertyChanged("ResourceManager"); }
        }

        public TaskManager TaskManager
        {
            get { return _taskManager; }
            set { _taskManager = value; OnPropertyChanged("TaskManager"); }
        }

        /// <summary>Lines drawn on the resource chart between related allocations.</summary>
        public ObservableCollection<RelationInfo> Relations
        {
            get { return _relations; }
            set { _relations = value; OnPropertyChanged("Relations"); }
        }

        public SchedulingDataPackage SchedulingPackage { get; set; }

        public List<PlanningNormalizatiionData> NormalizationData { get; set; } = new List<PlanningNormalizatiionData>();

        /// <summary>Alternatives of the resource last asked for (the add-on's answer).</summary>
        public ManufacturingOrderResources[] AlternativeResources { get; set; }

        /// <summary>The quantity split being edited (alternatives are added to it).</summary>
        public SplitModel SplitModel { get; set; }

        /// <summary>The row the last alternatives request was made for.</summary>
        public IPFTaskItem DraggingItem { get; set; }

        public bool LockedBySave { get; set; }

        /// <summary>Whether task changes are being followed (off while loading).</summary>
        public bool WaitForPropertyChange { get; set; }

        public string WarningMessage
        {
            get { return _warningMessage; }
            set { _warningMessage = value; OnPropertyChanged("WarningMessage"); }
        }

        public bool WarningMessageVisible
        {
            get { return _warningMessageVisible; }
            set { _warningMessageVisible = value; OnPropertyChanged("WarningMessageVisible"); }
        }

        /// <summary>"OK" after loading or saving, "Updated" when something was changed since.</summary>
        public string FormStatus
        {
            get { return _formStatus; }
            set { _formStatus = value; OnPropertyChanged("FormStatus"); }
        }

        /// <summary>The add-on's form hosting the chart and its event server (set by Authenticate).</summary>
        public string FormUID { get; set; }
        public string ServerName { get; set; }
        public string Password { get; set; }

        public ResourcePlanningModel RscPlanningModel
        {
            get { return _rscPlanningModel; }
            set { _rscPlanningModel = value; staticRscPlanningModel = value; OnPropertyChanged("RscPlanningModel"); }
        }

        public ActiveView CurrentState
        {
            get { return _currentState; }
            set { _currentState = value; staticCurrentState = value; OnPropertyChanged("CurrentState"); }
        }

        public ShortageManager ShortageManager { get; } = new ShortageManager();

        public TimeScaleType TimeScale
        {
            get { return _timeScale; }
            set { _timeScale = value; OnPropertyChanged("TimeScale"); }
        }

        public bool IsResourceInformationVisible
        {
            get { return _isResourceInformationVisible; }
            set { _isResourceInformationVisible = value; OnPropertyChanged("IsResourceInformationVisible"); }
        }

        public bool IsRscPlanningBoardVisible
        {
            get { return _isRscPlanningBoardVisible; }
            set { _isRscPlanningBoardVisible = value; OnPropertyChanged("IsRscPlanningBoardVisible"); }
        }

        /// <summary>Column order of the orders grid (column indexes).</summary>
        public List<int> ManOrdersGridColumnOrders { get; set; } = new List<int>();

        /// <summary>The saved column settings of each resource's allocation list (by resource code).</summary>
        public Dictionary<string, List<ResourceColumnElem>> ColumnSettingsDictionary { get; set; } = new Dictionary<string, List<ResourceColumnElem>>();

        /// <summary>The search text of the board (the planning board starts with it).</summary>
        public string SerchPhase { get; set; }

        /// <summary>The resource field shown in a machine's tool tip.</summary>
        public string MachineExtraFieldType { get; set; }

        /// <summary>Toggled when an allocation moved to another resource (bindings redraw on it).</summary>
        public bool AssignmentsChanged
        {
            get { return _assignmentsChanged; }
            set { _assignmentsChanged = value; OnPropertyChanged("AssignmentsChanged"); }
        }

        public CommandManager CommandManager { get; } = new CommandManager();

        /// <summary>Whether the resource chart is shown (it is recalculated after moves only then).</summary>
        public bool ShowResourceChart { get; set; }

        /// <summary>The resource load chart of the loaded tasks.</summary>
        public ResourceChartModel ResourceChart
        {
            get { return _resourceChart ?? (_resourceChart = new ResourceChartModel { Model = this }); }
            set { _resourceChart = value; }
        }

        private ResourceChartModel _resourceChart;

        /// <summary>The fields the tasks can be sorted and searched by.</summary>
        public List<ITaskFieldSerchType> SerchPossibilities { get; set; } = new List<ITaskFieldSerchType>();

        /// <summary>The column filters of the resource list; a resource is shown when every active filter has its value ticked.</summary>
        public List<GridColumnFilter> ResourceColumnFilters { get; } = new List<GridColumnFilter>();

        /// <summary>Reschedules a task (after the checks of CanReschedule).</summary>
        public BaseCommand Reschedule
        {
            get { return _reschedule ?? (_reschedule = new BaseCommand(CanReschedule, ExecReschedule)); }
        }

        private BaseCommand _reschedule;

        /// <summary>Earliest start of the loaded tasks (the charts' range).</summary>
        public DateTime RsxControlMinDate
        {
            get
            {
                var dated = Tasks.Where(p => p.Start > DateTime.MinValue).ToList();
                return dated.Any() ? dated.Min(p => p.Start) : DateTime.Today;
            }
        }

        /// <summary>Latest finish of the loaded tasks (the charts' range).</summary>
        public DateTime RsxControlMaxDate
        {
            get
            {
                var dated = Tasks.Where(p => p.Finish > DateTime.MinValue).ToList();
                return dated.Any() ? dated.Max(p => p.Finish) : DateTime.Today.AddDays(1);
            }
        }

        /// <summary>The task rows shown on the resource view.</summary>
        public IEnumerable<TaskItem> FilterTask
        {
            get { return Tasks.OfType<TaskItem>().Where(p => p.Type == TaskType.Resource && p.IsVisible); }
        }

        /// <summary>Whether a resource (its item or its chart entity) passes the column filters.</summary>
        public bool Filter(object item)
        {
            var resource = (item as DlhSoft.Windows.Data.Entity)?.Item ?? item;
            if (resource == null)
                return false;
            foreach (var filter in ResourceColumnFilters.Where(p => p.FilterEnabled()))
            {
                var value = filter.getValue(resource);
                if (filter.Collection.Any(p => p.Key == value && !p.Value))
                    return false;
            }
            return true;
        }

        /// <summary>Applies the column filters to the resource rows again.</summary>
        public void RefreshResourceFilter()
        {
            if (ResourceManager != null)
                ResourceManager.VisibilityFilter = Filter;
            if (TaskManager != null && TaskManager.AssignableResourceManager != null && TaskManager.AssignableResourceManager != ResourceManager)
                TaskManager.AssignableResourceManager.VisibilityFilter = Filter;
        }

        /// <summary>
        /// Draws a relation from each predecessor operation to the operation that follows it,
        /// between their first allocations on a machine or tool.
        /// </summary>
        public void RebuildRelations()
        {
            var relations = new ObservableCollection<RelationInfo>();
            foreach (var operation in Tasks.OfType<TaskItem>().Where(p => p.Type == TaskType.Operation && p.Predecessors != null))
            {
                var to = FirstAllocation(operation);
                if (to == null)
                    continue;
                foreach (var predecessor in operation.Predecessors)
                {
                    var from = FirstAllocation(predecessor.TaskItem as TaskItem);
                    if (from != null)
                        relations.Add(new RelationInfo { From = from, To = to });
                }
            }
            Relations = relations;
        }

        private static TaskItem FirstAllocation(TaskItem operation)
        {
            if (operation == null || operation.Childs == null)
                return null;
            return operation.Childs.OfType<TaskItem>().FirstOrDefault(p => p.ResourceType != ResourceType.Labour && p.Assignments != null && p.Assignments.Any());
        }

        /// <summary>
        /// Takes the freeze marks of the package onto the rows: an allocation's own freeze, and an
        /// order's freeze as a lock of the whole order on it and all its rows.
        /// </summary>
        public void PropagateLockFreezeFromData()
        {
            foreach (var task in Tasks.OfType<TaskItem>())
            {
                var allocation = task.ExchangeData as ManufacturingOrderResources;
                if (allocation != null)
                    task.Freeze = allocation.Freeze;
                var order = task.ExchangeData as ManufacturingOrder;
                if (order != null && order.Freeze)
                    LockWholeOrder(task);
            }
        }

        private static void LockWholeOrder(IPFTaskItem task)
        {
            task.LockWholeMO = true;
            if (task.Childs != null)
                foreach (var child in task.Childs)
                    LockWholeOrder(child);
        }

        /// <summary>Asks the add-on to save a resource's sort settings.</summary>
        public void SaveResourceSettings(string resourceCode, string settings)
        {
            var message = new CylaLia.Core.UI.PipeEvents.Message();
            message.Parameters = new Dictionary<string, object> { { "RscCode", resourceCode }, { "Body", settings }, { "FormUID", FormUID } };
            message.EventSender = GantActiveXSouceType;
            message.EventType = SaveRscSort;
            CylaLia.Core.UI.PipeEvents.Client.EventClient.SendMessage(ServerName, Password, message);
        }

        /// <summary>The nearest row of the given kind above the task (the task itself when it is of that kind).</summary>
        public IPFTaskItem GetTaskParent(IPFTaskItem task, TaskType type)
        {
            while (task != null && task.Type != type)
                task = task.Parent;
            return task;
        }

        /// <summary>
        /// A resource added beside a template works with the template's tools: it joins their
        /// group and takes the template's historical mark.
        /// </summary>
        private void SetHistorticalDataForToolsInAddResource(TaskItem template, TaskItem added, IPFTaskItem[] tools)
        {
            added.HistoricalData = template.HistoricalData;
            added.RelatedTools = new List<IPFTaskItem> { added };
            added.RelatedTools.AddRange(tools);
            foreach (var tool in tools)
            {
                if (tool.RelatedTools == null)
                    tool.RelatedTools = new List<IPFTaskItem> { tool };
                if (!tool.RelatedTools.Contains(added))
                    tool.RelatedTools.Add(added);
            }
        }

        /// <summary>
        /// Moves the task's order (and what follows it) to the earliest time its resources are
        /// free from now on, as the scheduling board's move does.
        /// </summary>
        public void ExecReschedule(object param)
        {
            var task = param as TaskItem;
            if (task == null || TaskManager == null || !CanReschedule(task))
                return;
            var order = TaskManager.GetTask(GetTaskParent(task, TaskType.MOR));
            if (order == null)
                return;
            TaskMovingManager.OrderTask(new List<DlhSoft.Windows.Data.Task> { order }, DateTime.Now, new Resources.OverloadManager(ResourceManager), Tasks, TaskManager);
        }

        /// <summary>Schedules the tasks in the given order from the date (the order set on the planning board).</summary>
        public void OrderTask(List<DlhSoft.Windows.Data.Task> tasks, DlhSoft.Windows.Data.Resource resource, DateTime date, TaskManager taskManager)
        {
            if (tasks == null || !tasks.Any())
                return;
            TaskMovingManager.OrderTask(tasks, date, new Resources.OverloadManager(ResourceManager), Tasks, taskManager ?? TaskManager);
        }

        /// <summary>
        /// Starts dividing an allocation's quantity over resources: the split holds the
        /// allocation and the resources that already share its quantity, and the add-on is asked
        /// for the resources that may take a share (they join the split when it answers).
        /// </summary>
        public void ExecDevideResources(object param)
        {
            var task = param as TaskItem;
            if (task == null || !CanDevideResources(task))
                return;
            var split = new SplitModel { Quantity = task.OperationQuantity };
            foreach (var sister in (task.Sisters ?? new List<IPFTaskItem> { task }).DefaultIfEmpty(task))
            {
                split.Resources.Add(new SplitItem
                {
                    Task = sister,
                    ResourceCode = sister.ResourceCode,
                    NumberOfResources = sister.NumberOfResources,
                    HasCycles = sister.HasCycles,
                    CycleCapacity = sister.CycleCap,
                    RunTime = sister.RunValue,
                    RunRate = sister.RunRate,
                    OrgValue = sister.QuantityPerResource,
                    CurrentValue = sister.QuantityPerResource,
                });
            }
            SplitModel = split;
            SetAlternativeResources(task);
        }

        /// <summary>Asks the add-on for the resources the allocation may move to.</summary>
        public void ExecAlternateResources(object param)
        {
            var task = param as TaskItem;
            if (task == null || !task.CanMove(Controls.Thumbs.ProcessForceDragRole.UpdateStart))
                return;
            SetAlternativeResources(task);
        }

        /// <summary>The row position the next loaded order takes.</summary>
        public void SetOrderPosition(int position)
        {
            morPos = position;
        }

        /// <summary>A change on an order row while changes are followed marks the form as updated.</summary>
        private void TaskItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (WaitForPropertyChange && !LockedBySave && FormStatus != "Updated")
                FormStatus = "Updated";
        }
    }
}
