using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Scheduling.Task;

namespace CylaLia.ProcessForce.Scheduling.ScheduleManager
{
    // The predecessors the operation relations screen offers (its manager in 004 asks for them).
    public partial class PathRetriver
    {
        public List<IOperationTask> GetPossiblePredacessors(IManufacturingOrderTask order, IOperationTask operation)
        {
            var operations = order == null ? new List<IOperationTask>() : Operations(order).ToList();
            var waiting = new List<IOperationTask> { operation };
            for (int i = 0; i < waiting.Count; i++)
            {
                waiting.AddRange(operations.Where(p => p.Predacessors != null && p.Predacessors.Contains(waiting[i]) && !waiting.Contains(p)));
            }
            return operations.Except(waiting).ToList();
        }
    }
}
