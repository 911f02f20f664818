using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using DlhResourceEntity = DlhSoft.Windows.Data.Resource;
using DlhTask = DlhSoft.Windows.Data.Task;
using PFResourceItem = CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources.Resource;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    /// <summary>
    /// The resource planning board's state: the resource shown and its allocations (with the idle
    /// gaps between them) as rows and as items of the virtualizing panel, the selection, the
    /// columns and filters, the colours of the tools, and the planning settings; and the helpers
    /// that lay the rows out and keep their order.
    /// </summary>
    public partial class ResourcePlanningModel
    {
        /// <summary>Height of an idle-gap row and of an allocation row (taller when resource information is shown).</summary>
        private const double GapRowHeight = 20;
        private const double TaskRowHeight = 30;
        private const double TaskRowWithInformationHeight = 50;

        private GantModel _model;
        private PFResourceItem _pfResource;
        private DlhResourceEntity _DlhResource;
        private ObservableCollection<PlannedItem> _tasks;
        private ObservableCollection<IVirtualChild> _cTasks;
        private ObservableCollection<IVirtualChild> _TempCTasks;
        private ObservableCollection<PlannedItem> _resourceTasks;
        private ObservableCollection<PlannedItem> _allResourceTasks;
        private ObservableCollection<PlannedItem> _selectedResourceTasks;
        private PlannedItem _selectedTask;
        private ObservableCollection<ColumnInfo> _columns;
        private ObservableCollection<RscPanelFilterElem> _filterList;
        private ResourceChartModel _chartModel;
        private Dictionary<string, int> _colorPallete = new Dictionary<string, int>();
        private double _panelHeight;
        private bool _dataLoading;
        private bool _isResourceInformationVisible;
        private string _serchPhrase;
        private ManufacturingOrderResources[] _alternativeResources;
        private ResourcePlannerPanelVisibility _rscPlannerPanelVisibility;

        /// <summary>The board the planning board plans on.</summary>
        public GantModel Model
        {
            get { return _model; }
            set { _model = value; OnPropertyChanged("Model"); }
        }

        /// <summary>The resource shown; choosing another one lays its allocations out again (in normal mode).</summary>
        public PFResourceItem PFResource
        {
            get { return _pfResource; }
            set
            {
                _pfResource = value;
                OnPropertyChanged("PFResource");
                if (Mode == Behaviour.Normal && value != null && Model != null)
                    OnChangedSelectedResource();
            }
        }

        /// <summary>The shown resource's entity on the board's charts.</summary>
        public DlhResourceEntity DlhResource
        {
            get { return _DlhResource; }
            set { _DlhResource = value; OnPropertyChanged("DlhResource"); }
        }

        /// <summary>The resources that can be shown.</summary>
        public IEnumerable<PFResourceItem> AllResources
        {
            get { return Model == null || Model.Resources == null ? Enumerable.Empty<PFResourceItem>() : Model.Resources; }
        }

        /// <summary>Normal, or Drag while allocations are dragged between resources.</summary>
        public Behaviour Mode { get; set; } = Behaviour.Normal;

        /// <summary>The rows while an allocation is dragged onto the resource.</summary>
        public ObservableCollection<PlannedItem> Tasks
        {
            get { return _tasks; }
            set { _tasks = value; OnPropertyChanged("Tasks"); }
        }

        /// <summary>The rows as items of the virtualizing panel (same order as ResourceTasks).</summary>
        public ObservableCollection<IVirtualChild> CTasks
        {
            get { return _cTasks; }
            set { _cTasks = value; OnPropertyChanged("CTasks"); }
        }

        /// <summary>The rows shown (after the search).</summary>
        public ObservableCollection<PlannedItem> ResourceTasks
        {
            get { return _resourceTasks; }
            set { _resourceTasks = value; OnPropertyChanged("ResourceTasks"); }
        }

        /// <summary>All rows of the resource.</summary>
        public ObservableCollection<PlannedItem> AllResourceTasks
        {
            get { return _allResourceTasks; }
            set { _allResourceTasks = value; OnPropertyChanged("AllResourceTasks"); }
        }

        /// <summary>The rows selected in the allocation list.</summary>
        public ObservableCollection<PlannedItem> SelectedResourceTasks
        {
            get { return _selectedResourceTasks; }
            set { _selectedResourceTasks = value; OnPropertyChanged("SelectedResourceTasks"); }
        }

        /// <summary>The rows selected on the board.</summary>
        public List<PlannedItem> SelectedItems { get; set; } = new List<PlannedItem>();

        public PlannedItem SelectedTask
        {
            get { return _selectedTask; }
            set { _selectedTask = value; OnPropertyChanged("SelectedTask"); }
        }

        public ObservableCollection<ColumnInfo> Columns
        {
            get { return _columns; }
            set { _columns = value; OnPropertyChanged("Columns"); }
        }

        public ObservableCollection<RscPanelFilterElem> FilterList
        {
            get { return _filterList; }
            set { _filterList = value; OnPropertyChanged("FilterList"); }
        }

        /// <summary>The load chart of the shown resource.</summary>
        public ResourceChartModel ChartModel
        {
            get { return _chartModel ?? (_chartModel = new ResourceChartModel { Model = Model }); }
        }

        /// <summary>Colour index of each tool shown beside the rows.</summary>
        public Dictionary<string, int> ColorPallete
        {
            get { return _colorPallete; }
            set { _colorPallete = value; OnPropertyChanged("ColorPallete"); }
        }

        /// <summary>Height of the laid-out rows.</summary>
        public double PanelHeight
        {
            get { return _panelHeight; }
            set { _panelHeight = value; OnPropertyChanged("PanelHeight"); }
        }

        public bool DataLoading
        {
            get { return _dataLoading; }
            set { _dataLoading = value; OnPropertyChanged("DataLoading"); }
        }

        public bool IsResourceInformationVisible
        {
            get { return _isResourceInformationVisible; }
            set { _isResourceInformationVisible = value; OnPropertyChanged("IsResourceInformationVisible"); }
        }

        /// <summary>Text the rows are searched for; changing it filters the rows again.</summary>
        public string SerchPhrase
        {
            get { return _serchPhrase; }
            set { _serchPhrase = value; OnPropertyChanged("SerchPhrase"); OnSerchPhraseChanged(); }
        }

        /// <summary>The resources the selected allocations may move to.</summary>
        public ManufacturingOrderResources[] AlternativeResources
        {
            get { return _alternativeResources; }
            set { _alternativeResources = value; OnPropertyChanged("AlternativeResources"); }
        }

        /// <summary>Whether a new order of the rows is scheduled at once (from the planner date).</summary>
        public bool AutoReschedule { get; set; }

        /// <summary>The date the rows are scheduled from.</summary>
        public DateTime PlannerDate { get; set; } = DateTime.Today;

        /// <summary>The date a planning change starts at.</summary>
        public DateTime UpdateDate { get; set; } = DateTime.Today;

        /// <summary>Set while selections are made from code, so they are not sent to the add-on.</summary>
        public bool BlockSendPippedMessage { get; set; }

        public ResourcePlannerPanelVisibility RscPlannerPanelVisibility
        {
            get { return _rscPlannerPanelVisibility; }
            set { _rscPlannerPanelVisibility = value; OnPropertyChanged("RscPlannerPanelVisibility"); }
        }

        /// <summary>Starts the board afresh for a newly loaded package.</summary>
        public void InitializeBasicData()
        {
            SelectedItems.Clear();
            SelectedTask = null;
            AlternativeResources = null;
            Tasks = new ObservableCollection<PlannedItem>();
            CTasks = new ObservableCollection<IVirtualChild>();
            ResourceTasks = new ObservableCollection<PlannedItem>();
            AllResourceTasks = new ObservableCollection<PlannedItem>();
            ChartModel.Model = Model;
            ChartModel.InitDataFromGant();
            var shown = PFResource == null ? null : AllResources.FirstOrDefault(p => p.ResourceCode == PFResource.ResourceCode);
            _pfResource = shown;
            DlhResource = null;
            if (shown != null)
                OnChangedSelectedResource();
        }

        /// <summary>The allocations on the resource, earliest first.</summary>
        private IList<TaskItem> GetTaskItems(DlhResourceEntity resource)
        {
            if (resource == null)
                return null;
            return resource.Assignments.Select(p => p.ParentTask == null ? null : p.ParentTask.Item as TaskItem)
                .Where(p => p != null).Distinct().OrderBy(p => p.Start).ToList();
        }

        /// <summary>The chart task of an allocation on the resource.</summary>
        private DlhTask GetTask(DlhResourceEntity resource, TaskItem item)
        {
            return resource.Assignments.Select(p => p.ParentTask).FirstOrDefault(p => p != null && p.Item == item);
        }

        /// <summary>Height of a row: idle gaps are low, allocations higher when resource information is shown.</summary>
        private double GetPlannedItemHeight(PlannedItem item)
        {
            if (item == null || item.ItemType == PlannedItemType.TimePeriod)
                return GapRowHeight;
            return IsResourceInformationVisible ? TaskRowWithInformationHeight : TaskRowHeight;
        }

        /// <summary>Gives each tool shown beside the row a colour index of its own (the first free one).</summary>
        private void PrepareColorPallete(PlannedItem item)
        {
            if (item == null || item.Tools == null)
                return;
            foreach (var code in item.Tools.Where(p => !string.IsNullOrEmpty(p)))
            {
                if (!ColorPallete.ContainsKey(code))
                    ColorPallete[code] = ColorPallete.Count;
            }
        }

        /// <summary>Marks an allocation overloaded when it starts before the allocation above it finishes.</summary>
        private void CheckOverLoad(List<PlannedItem> items)
        {
            TaskItem previous = null;
            foreach (var item in items.Where(p => p.ItemType == PlannedItemType.Task))
            {
                var task = item.Item as TaskItem;
                item.Overloaded = previous != null && task != null && task.Start < previous.Finish;
                if (task != null && (previous == null || task.Finish > previous.Finish))
                    previous = task;
            }
        }

        /// <summary>Drops the tools of the last alternatives request from the rows.</summary>
        private void CleanAlternativeTools()
        {
            foreach (var item in (AllResourceTasks ?? new ObservableCollection<PlannedItem>()))
                item.UpdateTools();
        }

        /// <summary>The values a column has among the rows (for its filter).</summary>
        private ObservableCollection<string> GetAvailableValuesForColumns(string columnName)
        {
            var values = new ObservableCollection<string>();
            foreach (var item in (AllResourceTasks ?? new ObservableCollection<PlannedItem>()).Where(p => p.Item != null))
            {
                var property = item.Item.GetType().GetProperty(columnName);
                var value = property != null ? property.GetValue(item.Item, null) : item.AdditionalTaskData?.FirstOrDefault(p => p.Name == columnName)?.Value;
                var text = value == null ? string.Empty : value.ToString();
                if (!values.Contains(text))
                    values.Add(text);
            }
            return values;
        }

        /// <summary>Shows the rows whose order number, item or resource contain the search text (all when it is empty).</summary>
        private void OnSerchPhraseChanged()
        {
            if (AllResourceTasks == null)
                return;
            var phrase = SerchPhrase;
            var shown = AllResourceTasks.Where(p => string.IsNullOrEmpty(phrase) || p.Item == null
                || Contains(p.Item.ManufacturingOrderDocNumber, phrase)
                || Contains(p.Item.ItemCode, phrase)
                || Contains(p.Item.ResourceCode, phrase)).ToList();
            ResourceTasks = new ObservableCollection<PlannedItem>(shown);
        }

        private static bool Contains(string text, string phrase)
        {
            return text != null && text.IndexOf(phrase, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>Moves a row of the panel, as the list's row was moved, and lays the rows out again.</summary>
        public void CTasksMove(int from, int to)
        {
            if (CTasks == null || from < 0 || to < 0 || from >= CTasks.Count || to >= CTasks.Count)
                return;
            CTasks.Move(from, to);
            RecalculatePositions();
        }

        /// <summary>
        /// Closes the hole a moved allocation leaves: the idle gap at the index (or just above it)
        /// is taken out of the rows.
        /// </summary>
        public void ClearDurationGap(List<PlannedItem> items, int index)
        {
            if (items == null || !items.Any())
                return;
            var at = index < 0 ? items.Count - 1 : Math.Min(index, items.Count - 1);
            var gap = items[at].ItemType == PlannedItemType.TimePeriod ? items[at]
                : at > 0 && items[at - 1].ItemType == PlannedItemType.TimePeriod ? items[at - 1] : null;
            if (gap == null)
                return;
            gap.Duration = TimeSpan.Zero;
            AllResourceTasks?.Remove(gap);
            ResourceTasks?.Remove(gap);
            var child = CTasks?.FirstOrDefault(p => p.Data == gap);
            if (child != null)
                CTasks.Remove(child);
            RecalculatePositions();
        }

        /// <summary>Lays the panel's rows out again one below the other, numbering them in order.</summary>
        public void RecalculatePositions()
        {
            if (CTasks == null)
                return;
            double top = 0;
            int position = 0;
            foreach (var item in CTasks.Select(p => p.Data as PlannedItem).Where(p => p != null))
            {
                item.Top = top;
                item.SetLeft();
                if (item.ItemType == PlannedItemType.Task)
                    item.Position = position++;
                top += GetPlannedItemHeight(item) + 1;
            }
            PanelHeight = top;
        }

        /// <summary>Shows the rows of an allocation that was normalized with its new times.</summary>
        public void NormalizeVisualUpdate(TaskItem task)
        {
            foreach (var item in (AllResourceTasks ?? new ObservableCollection<PlannedItem>()).Where(p => p.Item == task))
            {
                item.Item = task;
                item.SetLeft();
            }
        }

        /// <summary>Whether the selected rows can be planned from the date: a resource is shown, the date is set and no row is frozen.</summary>
        public bool CanPlan(DateTime date)
        {
            return DlhResource != null && date > DateTime.MinValue && SelectedItems.Any()
                && SelectedItems.All(p => p.Item == null || !p.Item.Freeze);
        }

        /// <summary>Asks the add-on for the resources all selected allocations may move to.</summary>
        public void GetAlternativeForMultiResourcesTasks()
        {
            if (Model == null)
                return;
            var parameters = new Dictionary<string, object>();
            int i = 0;
            foreach (var item in SelectedItems.Where(p => p.Item != null && p.Item.Type == TaskType.Resource))
            {
                foreach (var parameter in Model.GetDictionaryParamForAlternatives(item.Item))
                    parameters[parameter.Key + "_" + i] = parameter.Value;
                i++;
            }
            if (i > 0)
                Model.SetAlternativeResources(parameters);
        }
    }
}
