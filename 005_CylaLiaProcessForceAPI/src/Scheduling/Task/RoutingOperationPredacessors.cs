using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task.Realtions;

namespace CylaLia.ProcessForce.Scheduling.Task
{
    /// <summary>
    /// How the routing operations of an order or a bill of materials are tied, as the scheduling
    /// board ties them: an operation with advanced relations (U_HasRelations) waits for the
    /// operations its relation lines name, else for the operation it overlays (U_OprOverlayId, a
    /// line number), else for the first operation of the nearest lower sequence.
    /// </summary>
    public static class RoutingOperationPredacessors
    {
        public static List<IOperationTask> Find<T>(T operation, IEnumerable<T> operations, Func<T, int> lineNum, Func<T, int> sequence,
            bool hasRelations, int overlayLine, IEnumerable<int> relationLines) where T : class
        {
            var all = operations.ToList();
            var result = new List<T>();
            if (hasRelations)
            {
                foreach (int line in relationLines)
                {
                    result.AddRange(all.Where(p => lineNum(p) == line).Take(1));
                }
            }
            else if (overlayLine > 0)
            {
                result.AddRange(all.Where(p => lineNum(p) == overlayLine).Take(1));
            }
            else
            {
                var lower = all.Where(p => sequence(p) < sequence(operation)).ToList();
                if (lower.Any())
                {
                    int nearest = lower.Max(sequence);
                    result.Add(lower.First(p => sequence(p) == nearest));
                }
            }
            return result.Cast<IOperationTask>().ToList();
        }

        /// <summary>An overlaying operation finishes with the one it overlays; other link types as stored, finish-to-start by default.</summary>
        public static RelationType RelationOf(OperationRelationType relation, int overlayLine)
        {
            if (overlayLine > 0)
            {
                return RelationType.Finish_Finish;
            }
            switch (relation)
            {
                case OperationRelationType.startfinish: return RelationType.StartFinish;
                case OperationRelationType.startstart: return RelationType.StartStart;
                case OperationRelationType.finishfinish: return RelationType.FinishFinish;
                case OperationRelationType.Sequence: return RelationType.SequenceOnSameResource;
                default: return RelationType.FinishStart;
            }
        }
    }
}
