/*
 * Finds the moment when the combined output of an operation's child resources first reaches a
 * target quantity. Children of tool or labour type are skipped. Each other child gets a
 * ResourceQtyFlow whose timed output events are merged and sorted by date, then summed in order
 * until the running total meets the target. The two overloads differ only in where each child's
 * run window comes from.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks
{
    class OverlappingManager
    {
        /// <summary>
        /// Takes each child's window from its movingInfo entry, matched by reference; a child with
        /// no entry adds no events at all.
        /// </summary>
        public static DateTime GetOverlapedStartTime(TaskItem operation, double Quantity, List<TaskMovingManager.MovingInformation> movingInfo)
        {

            List<ResourceQtyFlow> flows = new List<ResourceQtyFlow>();

            foreach (var item in operation.Childs)
            {

                if (item.ResourceType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Tool || item.ResourceType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Labour)
                    continue;

                ResourceQtyFlow tmp = new ResourceQtyFlow(item as TaskItem);
               
                var i = movingInfo.FirstOrDefault(p => p.item == item);

                if (i != null)
                {
                    tmp.GenerateFlow(i.Start, i.End);
                    flows.Add(tmp);
                }

            }

            List<ResourceQtyFlow.FlowData> dataTmp = new List<ResourceQtyFlow.FlowData>();

            foreach (var item in flows)
            {
                dataTmp.AddRange(item.GeneratedData);
            }

            // Sorting puts all resources on one time line. For example, events at 8:01 with qty 2,
            // at 8:02 with qty 2 and at 8:02 with qty 3, with Quantity 5, give sums of 2, 4 and 7,
            // so 8:02 is returned.
            dataTmp = dataTmp.OrderBy(p => p.Date).ToList();

            var sum = 0.0;

            foreach (var item in dataTmp)
            {
                sum += item.Quantity;
                if (sum >= Quantity)
                    return item.Date;
            }
            // If the total never reaches Quantity, the date of the last event is returned.
            // DateTime.MinValue means there were no events, for example when there are no
            // qualifying children.
            if (dataTmp.Count != 0)
                return dataTmp.Last().Date;

            return DateTime.MinValue;






        }


        /// <summary>
        /// Same calculation, but each child's flow runs from its own RunStartTime to its
        /// RunEndTime.
        /// </summary>
        public static DateTime GetOverlapedStartTime(TaskItem operation, double Quantity)
        {

            List<ResourceQtyFlow> flows = new List<ResourceQtyFlow>();

            foreach (var item in operation.Childs)
            {

                if (item.ResourceType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Tool || item.ResourceType == CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Tasks.ExchangeData.ResourceType.Labour)
                    continue;

                ResourceQtyFlow tmp = new ResourceQtyFlow(item as TaskItem);
                // GenerateFlow must run before GeneratedData is read below, since it fills that
                // list.
                tmp.GenerateFlow();

                flows.Add(tmp);

            }

            List<ResourceQtyFlow.FlowData> dataTmp = new List<ResourceQtyFlow.FlowData>();

            foreach (var item in flows)
            {
                dataTmp.AddRange(item.GeneratedData);
            }

            dataTmp = dataTmp.OrderBy(p => p.Date).ToList();

            var sum = 0.0;

            foreach (var item in dataTmp)
            {
                sum += item.Quantity;
                if (sum >= Quantity)
                    return item.Date;
            }
            if (dataTmp.Count != 0)
                return dataTmp.Last().Date;

            return DateTime.MinValue;






        }
    }
}
