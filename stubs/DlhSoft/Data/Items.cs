// Stand-in for the DlhSoft WPF Gantt data library (DlhSoft.Windows.Data): the item interfaces the
// add-on's task, assignment, predecessor and resource classes implement, as the add-on's code uses them.
using System;
using System.Collections.Generic;

namespace DlhSoft.Windows.Data
{
    /// <summary>How a task depends on its predecessor (the add-on names each kind two ways).</summary>
    public enum DependencyType
    {
        FinishToStart,
        StartToStart,
        FinishToFinish,
        StartToFinish,
        FinishStart = FinishToStart,
        EndToStart = FinishToStart,
        StartStart = StartToStart,
        FinishFinish = FinishToFinish,
        StartFinish = StartToFinish,
    }

    public partial interface ITaskItem
    {
        object Content { get; set; }
        int Indentation { get; set; }
        DateTime Start { get; set; }
        DateTime Finish { get; set; }
        TimeSpan Effort { get; set; }
        TimeSpan CompletedEffort { get; set; }
        bool IsMilestone { get; set; }
        IList<IAssignmentItem> Assignments { get; set; }
        IEnumerable<IPredecessorItem> Predecessors { get; set; }
        Schedule Schedule { get; set; }
    }

    public partial interface IPredecessorItem
    {
        ITaskItem TaskItem { get; set; }
        DependencyType DependencyType { get; set; }
        TimeSpan Lag { get; set; }
        object Content { get; set; }
    }

    public partial interface IAssignmentItem
    {
        IResourceItem ResourceItem { get; set; }
        double AllocationUnits { get; set; }
        object Content { get; set; }
    }

    public partial interface IResourceItem
    {
    }

    /// <summary>A base for item classes that take part in a hierarchy (the add-on's TaskItem).</summary>
    public partial class SimpleNodeItem
    {
    }
}
