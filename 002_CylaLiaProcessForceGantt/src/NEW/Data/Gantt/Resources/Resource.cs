using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using System.ComponentModel;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData;
using DlhSoft.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources
{
    /// <summary>
    /// A resource row of the planning board, made from the package's resource: code, name, group,
    /// type, calendar, info fields and their labels, additional columns and its sort settings; the
    /// bookings a rescheduling run makes on it before they are applied, and the order of its
    /// allocations set on the resource planning board.
    /// </summary>
    public class Resource : IResourceItem, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ResourceCode { get; set; }
        public string ResourceName { get; set; }
        public string GroupCode { get; set; }
        public string GroupName { get; set; }
        /// <summary>The type as the package gives it.</summary>
        public ResourceType RscType { get; set; }
        /// <summary>The type's translated name.</summary>
        public string ResourceType { get; set; }
        public bool InfiniteResource { get; set; }
        public int AvailableResources { get; set; }
        public Callendar ResourceCallendar { get; set; }
        public TaskSortManager SortManager { get; set; }
        public ObservableCollection<AdditionalResourceData> AdditionalData { get; set; }

        public string Linfo1 { get; set; }
        public string Linfo2 { get; set; }
        public string Linfo3 { get; set; }
        public string Linfo4 { get; set; }
        public string Linfo5 { get; set; }
        public string Linfo6 { get; set; }
        public string Linfo7 { get; set; }
        public string Linfo8 { get; set; }
        public string Info1 { get; set; }
        public string Info2 { get; set; }
        public string Info3 { get; set; }
        public string Info4 { get; set; }
        public string Info5 { get; set; }
        public string Info6 { get; set; }
        public string Info7 { get; set; }
        public string Info8 { get; set; }
        public bool InfoActive1 { get; set; }
        public bool InfoActive2 { get; set; }
        public bool InfoActive3 { get; set; }
        public bool InfoActive4 { get; set; }
        public bool InfoActive5 { get; set; }
        public bool InfoActive6 { get; set; }
        public bool InfoActive7 { get; set; }
        public bool InfoActive8 { get; set; }

        /// <summary>The columns of the resource's allocation list (order, visibility).</summary>
        public ObservableCollection<ResourceColumnElem> ColumnsCollection { get; set; }

        /// <summary>The resource's working time (from its calendar; none without one).</summary>
        public Schedule Schedule
        {
            get { return ResourceCallendar == null ? null : new Schedule(ResourceCode, ResourceCallendar.DayProvider); }
        }

        /// <summary>Times booked by a rescheduling run in progress (not yet allocations).</summary>
        public List<TimeInterval> TemporaryAssignedItems { get; } = new List<TimeInterval>();

        public void AddTemporaryAssignment(TimeInterval interval)
        {
            TemporaryAssignedItems.Add(interval);
        }

        public void ClearTemporaryAssignedItems()
        {
            TemporaryAssignedItems.Clear();
        }

        /// <summary>Whether the user set the order of the resource's allocations on the planning board.</summary>
        public bool PlanningOrderApplied { get; private set; }

        /// <summary>The resource's allocations (and gaps) in the order set on the planning board.</summary>
        public List<PlannedItem> PlanningItems { get; private set; } = new List<PlannedItem>();

        public void SetPlanningItemsOrder(IEnumerable<PlannedItem> items)
        {
            PlanningItems = items.Where(p => p != null).ToList();
            PlanningOrderApplied = true;
        }
    }
}
