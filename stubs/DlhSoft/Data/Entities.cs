// Stand-in for the DlhSoft WPF Gantt data library (DlhSoft.Windows.Data): the managed entities a
// chart shows (an entity wraps one item of the add-on: a task or a resource) and the managers that
// build them from the add-on's item collections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Threading;

namespace DlhSoft.Windows.Data
{
    public partial class Entity : INotifyPropertyChanged
    {
        private bool isVisible = true;

        public object Item { get; set; }

        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; OnPropertyChanged("IsVisible"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    public partial class Node : Entity
    {
        private bool isExpanded = true;

        public Node Parent { get; internal set; }

        public IList<Node> Children { get; } = new List<Node>();

        public bool IsExpanded
        {
            get { return isExpanded; }
            set { isExpanded = value; OnPropertyChanged("IsExpanded"); }
        }

        public bool CanExpand
        {
            get { return Children.Count > 0 && !IsExpanded; }
        }

        public bool CanCollapse
        {
            get { return Children.Count > 0 && IsExpanded; }
        }
    }

    /// <summary>A managed task: wraps an ITaskItem; its times are the item's.</summary>
    public partial class Task : Node
    {
        public ITaskItem TaskItem
        {
            get { return Item as ITaskItem; }
        }

        public new Task Parent
        {
            get { return base.Parent as Task; }
        }

        /// <summary>The child tasks.</summary>
        public new IList<Task> Children
        {
            get { return base.Children.OfType<Task>().ToList(); }
        }

        public DateTime Start
        {
            get { return TaskItem != null ? TaskItem.Start : default(DateTime); }
            set { if (TaskItem != null) TaskItem.Start = value; }
        }

        public DateTime Finish
        {
            get { return TaskItem != null ? TaskItem.Finish : default(DateTime); }
            set { if (TaskItem != null) TaskItem.Finish = value; }
        }

        public TimeSpan Effort
        {
            get { return TaskItem != null ? TaskItem.Effort : TimeSpan.Zero; }
            set { if (TaskItem != null) TaskItem.Effort = value; }
        }

        /// <summary>The task's own schedule, else the manager's.</summary>
        public Schedule Schedule
        {
            get { return (TaskItem != null ? TaskItem.Schedule : null) ?? ParentManager?.Schedule ?? Schedule.Continuous; }
        }

        public TaskManager ParentManager { get; internal set; }

        /// <summary>The dispatcher of the manager's thread.</summary>
        public Dispatcher Dispatcher
        {
            get { return ParentManager != null ? ParentManager.Dispatcher : Dispatcher.CurrentDispatcher; }
        }

        /// <summary>The item's content (its name).</summary>
        public object Content
        {
            get { return TaskItem != null ? TaskItem.Content : null; }
        }

        /// <summary>The schedule the task's times run on.</summary>
        public Schedule ActualSchedule
        {
            get { return Schedule; }
        }

        private readonly List<Assignment> assignments = new List<Assignment>();

        /// <summary>The task's assignments as managed entities.</summary>
        public ReadOnlyAssignmentCollection Assignments
        {
            get { return new ReadOnlyAssignmentCollection(assignments); }
        }

        internal void AddAssignment(Assignment assignment)
        {
            assignments.Add(assignment);
        }

        /// <summary>The earliest start allowed (none when null).</summary>
        public DateTime? MinStart { get; set; }

        /// <summary>The task's predecessors as managed entities (made by the manager from the item's).</summary>
        public List<Predecessor> Predecessors { get; } = new List<Predecessor>();

        public DateTime GetNextWorkTime(DateTime dateTime)
        {
            return ActualSchedule.GetNextWorkTime(dateTime);
        }

        public DateTime GetPreviousWorkTime(DateTime dateTime)
        {
            return ActualSchedule.GetPreviousWorkTime(dateTime);
        }
    }

    /// <summary>The assignments of a task, read only.</summary>
    public partial class ReadOnlyAssignmentCollection : ReadOnlyCollection<Assignment>
    {
        public ReadOnlyAssignmentCollection(IList<Assignment> list)
            : base(list)
        {
        }
    }

    /// <summary>A managed predecessor: wraps an IPredecessorItem; Task is the predecessor's task.</summary>
    public partial class Predecessor : Entity
    {
        public Task Task { get; internal set; }
    }

    /// <summary>A managed resource: wraps an IResourceItem; its assignments are the tasks of a
    /// task manager assigned to it.</summary>
    public partial class Resource : Entity
    {
        public Schedule Schedule { get; set; }

        /// <summary>The dispatcher of the thread the resource was made on.</summary>
        public Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;

        public List<Assignment> Assignments { get; } = new List<Assignment>();
    }

    /// <summary>A managed assignment: wraps an IAssignmentItem of a task (its ParentTask).</summary>
    public partial class Assignment : Entity
    {
        public Task ParentTask { get; internal set; }

        public Resource Resource { get; internal set; }

        /// <summary>The entity the assignment belongs to (its task).</summary>
        public Entity ParentEntity
        {
            get { return ParentTask; }
        }
    }

    public partial class ResourceManager
    {
        public ResourceManager(IEnumerable<IResourceItem> items)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            Resources = new ObservableCollection<Resource>();
            if (items != null)
                foreach (var item in items)
                    Resources.Add(new Resource { Item = item });
        }

        public Dispatcher Dispatcher { get; private set; }

        public ObservableCollection<Resource> Resources { get; private set; }

        private Predicate<object> visibilityFilter;

        /// <summary>Decides from its item whether a resource is shown; null shows every one.</summary>
        public Predicate<object> VisibilityFilter
        {
            get { return visibilityFilter; }
            set { visibilityFilter = value; EntityFilter.Apply(Resources, value); }
        }

        public Resource GetResource(IResourceItem item)
        {
            return Resources.FirstOrDefault(r => r.Item == item);
        }
    }

    public partial class TaskManager
    {
        public TaskManager(IEnumerable<ITaskItem> items, ResourceManager assignableResourceManager, Schedule schedule, bool scheduleTasks)
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            AssignableResourceManager = assignableResourceManager;
            Schedule = schedule;
            Tasks = new ObservableCollection<Task>();
            var parents = new List<Task>();
            if (items != null)
            {
                // Indentation makes the hierarchy: an item is the child of the nearest item above it
                // with a smaller indentation.
                foreach (var item in items)
                {
                    var task = new Task { Item = item, ParentManager = this };
                    while (parents.Count > 0 && (parents[parents.Count - 1].TaskItem.Indentation >= item.Indentation))
                        parents.RemoveAt(parents.Count - 1);
                    if (parents.Count > 0)
                    {
                        ((Node)task).Parent = parents[parents.Count - 1];
                        ((Node)task.Parent).Children.Add(task);
                    }
                    parents.Add(task);
                    Tasks.Add(task);
                    AddAssignments(task);
                }
                foreach (var task in Tasks)
                    AddPredecessors(task);
            }
        }

        /// <summary>Links the task to the managed tasks of its item's predecessors.</summary>
        private void AddPredecessors(Task task)
        {
            if (task.TaskItem.Predecessors == null)
                return;
            foreach (var predecessorItem in task.TaskItem.Predecessors)
            {
                var predecessor = GetTask(predecessorItem.TaskItem);
                if (predecessor != null)
                    task.Predecessors.Add(new Predecessor { Item = predecessorItem, Task = predecessor });
            }
        }

        public Dispatcher Dispatcher { get; private set; }

        public ObservableCollection<Task> Tasks { get; private set; }

        public ResourceManager AssignableResourceManager { get; private set; }

        public Schedule Schedule { get; set; }

        private Predicate<object> visibilityFilter;

        /// <summary>Decides from its item whether a task is shown; null shows every one.</summary>
        public Predicate<object> VisibilityFilter
        {
            get { return visibilityFilter; }
            set { visibilityFilter = value; EntityFilter.Apply(Tasks, value); }
        }

        /// <summary>Whether efforts are kept within their items' constraints. The stand-in changes
        /// no effort on its own; the add-on turns this off.</summary>
        public bool AreEffortValueConstraintsEnabled { get; set; } = true;

        /// <summary>Adds the task to the assignments of each resource its item is assigned to.</summary>
        private void AddAssignments(Task task)
        {
            if (AssignableResourceManager == null || task.TaskItem.Assignments == null)
                return;
            foreach (var assignmentItem in task.TaskItem.Assignments)
            {
                var resource = AssignableResourceManager.GetResource(assignmentItem.ResourceItem);
                if (resource != null)
                {
                    var assignment = new Assignment { Item = assignmentItem, ParentTask = task, Resource = resource };
                    resource.Assignments.Add(assignment);
                    task.AddAssignment(assignment);
                }
            }
        }

        public Task GetTask(ITaskItem item)
        {
            return Tasks.FirstOrDefault(t => t.Item == item);
        }
    }

    internal static class EntityFilter
    {
        /// <summary>Shows each entity whose item passes the filter (every one when there is none).</summary>
        internal static void Apply(IEnumerable<Entity> entities, Predicate<object> filter)
        {
            foreach (var entity in entities)
                entity.IsVisible = filter == null || filter(entity.Item);
        }
    }
}
