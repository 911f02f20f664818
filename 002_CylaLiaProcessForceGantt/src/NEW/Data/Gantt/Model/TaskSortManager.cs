/*
 * Manages a user-editable list of sort entries for the tasks assigned to one DlhSoft resource and
 * applies them to a list of virtual rows. Each entry picks a field from the search possibilities
 * given at construction. When an entry's Property changes, the distinct values of that field
 * across the resource's tasks are loaded into its Possibilities. Sort orders task rows by checking
 * entries in order and removes every other row. Settings round-trip through SortEntities, and
 * ResourceEntity must be set before values are loaded or saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using CylaLia.ProcessForce.Gantt.UI.Base;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Resources;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals;
using CylaLia.ProcessForce.Gantt.NEW.Data.Model.ResourcePlanning;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model;
using CylaLia.ProcessForce.Gantt.NEW.Controls.Virtualizing;


namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    public class TaskSortManager : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }


        /// <summary>
        /// Existing entries are replaced only when the XML yields at least one entry; otherwise
        /// they are kept. Old entries are unsubscribed before clearing so they stop calling back.
        /// </summary>
        internal void LoadLoadSettings(string xmlDefinition)
        {
            List<SortEntry> list = SortEntities.Deserialize(xmlDefinition);
            if (list.Any())
            {
                foreach (SortEntry entry in _SortEntries)
                {
                    entry.PropertyChanged -= Entity_PropertyChanged;
                }
                _SortEntries.Clear();
                foreach (SortEntry item in list)
                {
                    var param = _searchPossibilities.FirstOrDefault(p => p.PropertyName == item.PropertyKey);
                    item.SearchPossibilities = new ObservableCollection<ITaskFieldSerchType>(_searchPossibilities);
                    // Property is assigned before the handler is attached, so this cannot reach
                    // Entity_PropertyChanged, and the deserialized Possibilities are not reloaded
                    // here. An unmatched PropertyKey leaves Property as deserialized.
                    if (param != null) { item.Property = param; }
                    item.PropertyChanged += Entity_PropertyChanged;
                    _SortEntries.Add(item);
                }
            }
        }

        /// <summary>
        /// Reloads each entry's Possibilities from the current ResourceEntity tasks; entries
        /// without a Property are emptied.
        /// </summary>
        public void RefreschPossibilities()
        {
            foreach (SortEntry entry in SortEntries)
            {
                LoadProperty(entry);
            }
        }
        internal string GetSettings()
        {
            return SortEntities.Serialize(_SortEntries);
        }


        List<ITaskFieldSerchType> _searchPossibilities;
#region "Constructor"
          public TaskSortManager(List<ITaskFieldSerchType> searchPossibilities, List<ITaskFieldSerchType> additionalSearchPossibilities)
        {
            // Copying the list keeps the AddRange below from changing the caller's list; a null
            // additional list is allowed.
            _searchPossibilities = new List<ITaskFieldSerchType>(searchPossibilities);

            if (additionalSearchPossibilities != null && additionalSearchPossibilities.Any())
            {
                _searchPossibilities.AddRange(additionalSearchPossibilities);
            }
            _SortEntries = new ObservableCollection<SortEntry>();

            AddSortEntity = new BaseCommand(ExecAddSortEntity);
            DelSortEntity = new BaseCommand(CanDelSortEntry, ExecDelSortEntity);
            SaveEntity = new BaseCommand(ExecSaveEntity);
            InitEtitiues();
        }
    #endregion


 

       public DlhSoft.Windows.Data.Resource ResourceEntity { get; set; }
     
       

        /// <summary>
        /// Appends a blank entry with its own copy of the possibilities and the change handler
        /// attached; used at construction and by AddSortEntity.
        /// </summary>
        void InitEtitiues()
        {
            SortEntry entry1 = new SortEntry();
            entry1.PropertyChanged += Entity_PropertyChanged;
            entry1.SearchPossibilities = new ObservableCollection<ITaskFieldSerchType>(_searchPossibilities);
            SortEntries.Add(entry1);
           
            
        }

        void Entity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Property triggers a reload; every other property change is ignored.
            switch (e.PropertyName)
            {
                case "Property":
                    {
                        LoadProperty(sender as SortEntry);
                    }
                    break;
              

                   
            }
        }

        IEnumerable<TaskItem> GetTasks()
        {
            // With no resource or no assignments this yields an empty list; otherwise it yields
            // one item per assignment, which is null when a parent task's Item is not a TaskItem.
            if (ResourceEntity == null || ResourceEntity.Assignments == null) { return new List<TaskItem>(); }
         
              return ResourceEntity.Assignments.Select(p => (p.ParentTask.Item as TaskItem));
             

        }

        void LoadProperty(SortEntry entry)
        {
            if(entry==null)return;
            if (entry.Property != null)
            {
                // For example, tasks whose field values are A, B and A give the two possibilities
                // A and B.
                List<string> distincitFieldValues = GetTasks().Select(p => entry.Property.GetSerchValue(p)).Distinct().ToList();

                entry.Possibilities.Clear();
                foreach (string content in distincitFieldValues)
                {
                    entry.Possibilities.Add(content);
                }
            }
            else
            {
                entry.Possibilities.Clear();
            }
        }

      

        public BaseCommand AddSortEntity { get; set; }

       public BaseCommand SaveEntity { get; set; }
        public BaseCommand DelSortEntity { get; set; }

        /// <summary>
        /// Casts the parameter to GantModel and stores the serialized settings under the resource's
        /// code, so ResourceEntity must be set and its Item must be a Resource.
        /// </summary>
        void ExecSaveEntity(object param)
        {
            (param as GantModel).SaveResourceSettings((this.ResourceEntity.Item as Resource).ResourceCode, GetSettings());
        }

        private SortEntry _SelectedEtry;

        public SortEntry SelectedEntry
        {
            get
            {
                return _SelectedEtry;
            }
            set
            {
                _SelectedEtry = value;
                OnPropertyChanged("SelectedEntry");
            }
        }



        public void ExecAddSortEntity(object parameter)
        {
            InitEtitiues();
        }
        /// <summary>
        /// Delete is enabled only while an entry is selected.
        /// </summary>
        private bool CanDelSortEntry(object parameter)
        {
            return _SelectedEtry != null;
        }
        public void ExecDelSortEntity(object parameter)
        {
            // Detaching first keeps the removed entry from triggering reloads afterwards.
            SelectedEntry.PropertyChanged -= Entity_PropertyChanged;
            SortEntries.Remove(SelectedEntry);
            SelectedEntry = null;
        }

        private ObservableCollection<SortEntry> _SortEntries;
        
        public ObservableCollection<SortEntry> SortEntries
        {
            get
            {
                return _SortEntries;
            }
            set
            {
                _SortEntries = value;
                OnPropertyChanged("SortEntries");
            }
        }

        public void Sort(ObservableCollection<IVirtualChild> list)
        {


            // Does nothing unless at least one entry is enabled.
            if (SortEntries.Any(p => p.Enabled))
            {
               
                var bplist = list.Where(p => (p.Data as PlannedItem).ItemType == PlannedItemType.Task).ToList();
                bplist.Sort(ComparePlannedItem);

                // Sorted tasks are moved to the front one by one. Example: rows [G, T2, T1] with
                // T1 before T2: T1 moves to 0, giving [T1, G, T2]; T2 moves to 1, giving [T1, T2,
                // G]. G is removed below. List.Sort is not stable, so equal tasks may change
                // relative order.
                int counter = 0;
                foreach (var item in bplist)
                {
                    var itemIndex = list.IndexOf(item);
                    list.Move(itemIndex, counter);
                    counter++;
                }

                // ToArray takes a snapshot so removing rows does not change the collection being
                // enumerated.
                foreach (var delItem in list.Where(p => (p.Data as PlannedItem).ItemType != PlannedItemType.Task).ToArray())
                {
                    list.Remove(delItem);
                }
           
            }
        }

        /// <summary>
        /// Entries are checked in list order. The first enabled entry with a Property that tells
        /// the two items apart decides the result, and later entries only break ties. Returns 0
        /// when none do.
        /// </summary>
        int ComparePlannedItem(IVirtualChild ba, IVirtualChild bb)
        {
            var a = ba.Data as PlannedItem;
            var b = bb.Data as PlannedItem;

            int result = 0;

            foreach (var item in SortEntries.Where(p=>p.Enabled && p.Property != null))
            {
                if (item.UsePossibilities)
                {
                    var first = item.Property.GetSerchValue((a.Item as TaskItem));
                    var second = item.Property.GetSerchValue((b.Item as TaskItem));

                    // A value missing from Possibilities gets index -1 and sorts before listed
                    // ones. With Possibilities [X, Y], Y against X gives 1 compared with 0, a
                    // positive result. This branch ignores DescendingOrder.
                    var firstIndex = item.Possibilities.IndexOf(first);
                    var secondIndex = item.Possibilities.IndexOf(second);

                    if (firstIndex == secondIndex) continue;
                    result = firstIndex.CompareTo(secondIndex);
                    break;

                }
                else
                {
                    // DescendingOrder multiplies the field comparer's result by -1 to reverse the
                    // direction.
                    int comparerResult=item.DescendingOrder?(item.Property.Comparer(a.Item as TaskItem, b.Item as TaskItem)) *-1:item.Property.Comparer(a.Item as TaskItem, b.Item as TaskItem);
                  
                    if (comparerResult == 0) continue;
                    result = comparerResult;
                    break;
                }

            }
            return result;
           
           

        }
       
    }
}
