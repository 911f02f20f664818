using CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Model
{
    /// <summary>A relation line of the resource chart: from one allocation to another.</summary>
    public class RelationInfo
    {
        public TaskItem From { get; set; }

        public TaskItem To { get; set; }
    }
}
