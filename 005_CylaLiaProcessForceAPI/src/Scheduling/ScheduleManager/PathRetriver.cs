using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.Scheduling.Task;

namespace CylaLia.ProcessForce.Scheduling.ScheduleManager
{
    /// <summary>A task taken into a calculation.</summary>
    public class SchedulingEntity
    {
        public SchedulingEntity(IBaseTask baseData)
        {
            BaseData = baseData;
        }

        public IBaseTask BaseData { get; private set; }
    }

    /// <summary>The operation a path is calculated from.</summary>
    public class OperationEntry
    {
        public OperationEntry(IOperationTask data)
        {
            Data = data;
        }

        public IOperationTask Data { get; private set; }
    }

    /// <summary>One step of a calculated path.</summary>
    public class CalculationResult
    {
        public CalculationResult(SchedulingEntity entity)
        {
            Entity = entity;
        }

        public SchedulingEntity Entity { get; private set; }
    }

    /// <summary>The path calculated from one entry operation: its steps in order, and whether any of them is locked.</summary>
    public class PathCalculationResult
    {
        public OperationEntry OperatioToCalculate { get; set; }

        public bool HasLocked { get; set; }

        public List<CalculationResult> CalculationResults { get; } = new List<CalculationResult>();
    }

    /// <summary>
    /// Finds the operations a change reaches: an operation's predecessors and successors within
    /// its order and, when the run takes relations into account, across related orders (the last
    /// operations of the orders an order waits for come before its first operations). Paths are in
    /// an order where every operation comes after its predecessors.
    /// </summary>
    public partial class PathRetriver
    {
        /// <summary>The operations the operation waits for.</summary>
        public IEnumerable<IOperationTask> GetPredacessorsForTasks(IOperationTask operation, SchedulingContainer container)
        {
            var own = operation.Predacessors ?? new List<IOperationTask>();
            if (own.Any() || container == null || !container.Settings.TakeIntoAccountRelations)
                return own;
            var order = operation.Parent as IManufacturingOrderTask;
            if (order == null || order.Predacessor == null)
                return own;
            return order.Predacessor.SelectMany(LastOperations).Distinct().ToList();
        }

        /// <summary>The operations that wait for the operation.</summary>
        public IEnumerable<IOperationTask> GetSucessorsForTasks(IOperationTask operation, SchedulingContainer container)
        {
            var order = operation.Parent as IManufacturingOrderTask;
            if (order == null)
                return new List<IOperationTask>();
            var own = Operations(order).Where(p => p.Predacessors != null && p.Predacessors.Contains(operation)).ToList();
            if (own.Any() || container == null || !container.Settings.TakeIntoAccountRelations || order.Sucessors == null)
                return own;
            return order.Sucessors.SelectMany(FirstOperations).Distinct().ToList();
        }

        /// <summary>Every predecessor of the operation, near and far.</summary>
        public void CollectPredacessors(IOperationTask operation, ref List<IOperationTask> predacessors)
        {
            foreach (var predacessor in operation.Predacessors ?? new List<IOperationTask>())
            {
                if (predacessors.Contains(predacessor))
                    continue;
                predacessors.Add(predacessor);
                CollectPredacessors(predacessor, ref predacessors);
            }
        }

        /// <summary>
        /// The operations to calculate from the entry operation of the order: the entry and what
        /// follows it (backward: the entry and what comes before it), each after its predecessors
        /// (backward: before them). Locked tells whether one of them cannot move or has a frozen
        /// allocation.
        /// </summary>
        public List<IOperationTask> GetPathToCalculate(IManufacturingOrderTask order, IOperationTask entry, bool backward, SchedulingContainer container, out bool locked)
        {
            var start = entry ?? (order == null ? null : FirstOperations(order).FirstOrDefault());
            var path = new List<IOperationTask>();
            if (start == null)
            {
                locked = false;
                return path;
            }
            var reached = Reach(start, backward, container);
            path = Ordered(reached, container);
            if (backward)
                path.Reverse();
            locked = path.Any(IsLocked);
            return path;
        }

        /// <summary>
        /// The paths from several entry operations of related orders: each operation is calculated
        /// once, in the path of the first entry that reaches it.
        /// </summary>
        public List<PathCalculationResult> Calculation(List<IOperationTask> entries, List<IManufacturingOrderTask> orders)
        {
            var container = new SchedulingContainer(true);
            var taken = new HashSet<IOperationTask>();
            var results = new List<PathCalculationResult>();
            foreach (var entry in entries.Where(p => p != null))
            {
                var reached = Reach(entry, false, container)
                    .Where(p => orders == null || orders.Contains(p.Parent as IManufacturingOrderTask))
                    .Where(p => !taken.Contains(p))
                    .ToList();
                var result = new PathCalculationResult { OperatioToCalculate = new OperationEntry(entry) };
                foreach (var operation in Ordered(reached, container))
                {
                    taken.Add(operation);
                    result.CalculationResults.Add(new CalculationResult(new SchedulingEntity(operation)));
                }
                result.HasLocked = result.CalculationResults.Any(p => IsLocked((IOperationTask)p.Entity.BaseData));
                results.Add(result);
            }
            return results;
        }

        /// <summary>The operations of the order and of the orders that follow it (those a change of the order moves).</summary>
        public List<SchedulingEntity> GetAllRelatedTaskItems(IBaseTask task, SchedulingContainer container)
        {
            var order = task as IManufacturingOrderTask ?? (task == null ? null : task.Parent as IManufacturingOrderTask);
            var result = new List<SchedulingEntity>();
            if (order == null)
                return result;
            var orders = new List<IManufacturingOrderTask> { order };
            for (int i = 0; i < orders.Count; i++)
            {
                if (container == null || !container.Settings.TakeIntoAccountRelations || orders[i].Sucessors == null)
                    continue;
                foreach (var successor in orders[i].Sucessors.Where(p => !orders.Contains(p)))
                    orders.Add(successor);
            }
            foreach (var operation in orders.SelectMany(Operations))
                result.Add(new SchedulingEntity(operation));
            return result;
        }

        private List<IOperationTask> Reach(IOperationTask start, bool backward, SchedulingContainer container)
        {
            var reached = new List<IOperationTask> { start };
            for (int i = 0; i < reached.Count; i++)
            {
                var next = backward ? GetPredacessorsForTasks(reached[i], container) : GetSucessorsForTasks(reached[i], container);
                foreach (var operation in next.Where(p => !reached.Contains(p)))
                    reached.Add(operation);
            }
            return reached;
        }

        /// <summary>The operations with each one after those of its predecessors that are among them.</summary>
        private List<IOperationTask> Ordered(List<IOperationTask> operations, SchedulingContainer container)
        {
            var ordered = new List<IOperationTask>();
            var left = operations.ToList();
            while (left.Any())
            {
                var ready = left.Where(p => !GetPredacessorsForTasks(p, container).Any(q => left.Contains(q) && q != p)).ToList();
                if (!ready.Any())
                    ready = new List<IOperationTask> { left[0] };
                foreach (var operation in ready)
                {
                    ordered.Add(operation);
                    left.Remove(operation);
                }
            }
            return ordered;
        }

        private static bool IsLocked(IOperationTask operation)
        {
            if (!operation.CanMove())
                return true;
            return (operation.Childs ?? new List<IResourceTask>()).Any(p => p.Freeze);
        }

        private static IEnumerable<IOperationTask> Operations(IManufacturingOrderTask order)
        {
            return order.Operations ?? new List<IOperationTask>();
        }

        private static IEnumerable<IOperationTask> FirstOperations(IManufacturingOrderTask order)
        {
            var operations = Operations(order).ToList();
            return operations.Where(p => p.Predacessors == null || !p.Predacessors.Any(q => operations.Contains(q)));
        }

        private static IEnumerable<IOperationTask> LastOperations(IManufacturingOrderTask order)
        {
            var operations = Operations(order).ToList();
            return operations.Where(p => !operations.Any(q => q.Predacessors != null && q.Predacessors.Contains(p)));
        }
    }
}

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
