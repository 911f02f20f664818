using System;
using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model.Internals
{
    /// <summary>A task field that the planning board can sort and search by.</summary>
    public interface ITaskFieldSerchType
    {
        string PropertyName { get; set; }

        Type PropertyType { get; }

        string PropertyDescription { get; set; }

        bool CanSerch { get; set; }

        bool Contains(TaskItem a, object value);

        int Comparer(TaskItem a, TaskItem b);

        string GetSerchValue(TaskItem item);
    }
}
