using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Scheduling.Task;

namespace CylaLia.ProcessForce.Scheduling.ScheduleManager
{
    /// <summary>The order in which a scheduling run takes an order's operations (the PERT views number them by it).</summary>
    public interface IPathRetriver
    {
        /// <summary>Forward scheduling: every operation after its predecessors.</summary>
        List<IOperationTask> GetForwardCalculationPathExternal(IManufacturingOrderTask order, SchedulingContainer container);

        /// <summary>Backward scheduling: every operation after those that wait for it.</summary>
        List<IOperationTask> GetBackwardCalculationPathExternal(IManufacturingOrderTask order, SchedulingContainer container);

        /// <summary>The operations of the order that the operation may wait for: all but itself and those that wait for it, near and far.</summary>
        List<IOperationTask> GetPossiblePredacessors(IManufacturingOrderTask order, IOperationTask operation);
    }

    public partial class PathRetriver : IPathRetriver
    {
        public List<IOperationTask> GetForwardCalculationPathExternal(IManufacturingOrderTask order, SchedulingContainer container)
        {
            if (order == null)
                return new List<IOperationTask>();
            return Ordered(Operations(order).ToList(), container);
        }

        public List<IOperationTask> GetBackwardCalculationPathExternal(IManufacturingOrderTask order, SchedulingContainer container)
        {
            var path = GetForwardCalculationPathExternal(order, container);
            path.Reverse();
            return path;
        }
    }
}
