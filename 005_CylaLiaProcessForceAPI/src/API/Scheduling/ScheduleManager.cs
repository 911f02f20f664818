using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Scheduling.Helpers;
using CylaLia.ProcessForce.Scheduling.Task;
using System;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling;
using CylaLia.ProcessForce.Scheduling.ScheduleManager;

namespace CylaLia.ProcessForce.API.Scheduling
{
    public partial class ScheduleManager
    {
        public ScheduleManager()
        {
        }

        public ScheduleManager(string token)
        {
            this.token = token;
        }

        /// <summary>
        /// Schedules one order through the run of several orders (Schedule(MultiScheduleParameters)) with its
        /// rules: forward chooses the direction (forward from the planned start, else back from the planned end);
        /// a frozen order keeps its dates; a finished or closed order, or one with time recorded on a line, is
        /// refused (CannotRescheduleManufacturingOrderNotCorrectStatusesException). The callers write the order
        /// to their form themselves, so loadToForm changes nothing here.
        /// </summary>
        public void Schedule(IManufacturingOrder mor, bool forward = true, bool loadToForm = false)
        {
            var order = (ManufacturingOrder)mor;
            if (IsYes(order.FieldDictionary["U_Freeze"].Value))
                return;
            if (!CanReschedule(order))
                throw new CannotRescheduleManufacturingOrderNotCorrectStatusesException(mor.DocNum.ToString());
            ScheduleOrder(order, forward);
        }

        /// <summary>
        /// Writes onto each resource line of the order what its time recordings say: the receipted
        /// quantity and the status (partly completed once time is booked, closed once a recording
        /// closed the task). Answers whether any line of the order has recordings.
        /// </summary>
        public static bool FillReceiptedQtyOnMor(ref IManufacturingOrder mor, List<TaskStatusHelper> taskStatuses)
        {
            bool any = false;
            int docEntry = mor.DocEntry;
            foreach (ManufacturingOrderRoutingOperationResources line in mor.RoutingOperationResources)
            {
                int lineNum = line.U_LineNum;
                string rscCode = line.U_RscCode;
                var status = taskStatuses.FirstOrDefault(p => p.DocEntry == docEntry && p.LineNum == lineNum && p.RscCode == rscCode);
                if (status == null)
                {
                    line.ReceiptedQuantity = 0;
                    continue;
                }
                any = true;
                line.ReceiptedQuantity = status.ReceiptedQuantity;
                line.Status = status.Closed ? TaskStatus.Closed : TaskStatus.PartialyCompleted;
            }
            return any;
        }
    }
}

namespace CylaLia.ProcessForce.API.Scheduling
{
    /// <summary>An order of a scheduling run whose work has begun (time recorded on its lines) or is done: it keeps its dates.</summary>
    public class CannotRescheduleManufacturingOrderNotCorrectStatusesException : Exception
    {
        public CannotRescheduleManufacturingOrderNotCorrectStatusesException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The scheduling run of several orders (written from its callers: the scheduling board, the MOR
    /// right click, the MRP and sales order openers hand the orders, parents first, and read back
    /// the orders' planned dates and their operations' and resource lines' dates).
    /// </summary>
    public partial class ScheduleManager
    {
        private readonly string token = string.Empty;

        /// <summary>Whether the run ties the orders to their parents first (levels) and gives each suborder its parent's start as its end.</summary>
        public bool UpdateLevelsAndInitialDates { get; set; } = true;

        /// <summary>
        /// Schedules each order of the parameters, parents first: a forward order from its planned
        /// start, a backward one back from its planned end; each operation after its predecessors
        /// (before its successors backward), each active resource line's setup and run placed on
        /// the resource's calendar from the operation's start (MultiResourceScheduler). Frozen
        /// orders and frozen lines keep their dates. Orders whose work has begun or is done keep
        /// theirs too, and the run then ends with CannotRescheduleManufacturingOrderNotCorrectStatusesException.
        /// </summary>
        public ScheduleResults Schedule(MultiScheduleParameters parameters)
        {
            if (UpdateLevelsAndInitialDates)
            {
                parameters.UpdateParents();
                parameters.SortMor();
            }
            var refused = new List<IManufacturingOrder>();
            foreach (ManufacturingOrder mor in parameters.InputList)
            {
                if (IsYes(mor.FieldDictionary["U_Freeze"].Value))
                    continue;
                if (!CanReschedule(mor))
                {
                    refused.Add(mor);
                    continue;
                }
                // a judgement: a suborder is ready when its parent (the earliest of them) starts
                if (UpdateLevelsAndInitialDates && mor.Parents != null && mor.Parents.Count > 0)
                {
                    DateTime parentStart = mor.Parents.Min(p => ((IBaseTask)p).Start);
                    ((IBaseTask)mor).Finish = parentStart;
                    ScheduleOrder(mor, false);
                }
                else
                {
                    ScheduleOrder(mor, mor.U_SchedulingMtd != PF_MORSchedulingMthd.Backward);
                }
            }
            if (refused.Any())
                throw new CannotRescheduleManufacturingOrderNotCorrectStatusesException(string.Join(", ", refused.Select(p => p.DocNum)));
            return new ScheduleResults { Results = parameters.InputList };
        }

        // a judgement: finished and closed orders, and orders with time recorded on a line
        // (FillReceiptedQtyOnMor's statuses), cannot be rescheduled
        private static bool CanReschedule(ManufacturingOrder mor)
        {
            if (mor.U_Status == ManufacturingOrderStatus.Finished || mor.U_Status == ManufacturingOrderStatus.Closed)
                return false;
            return !mor.RoutingOperationResources.Cast<ManufacturingOrderRoutingOperationResources>()
                .Any(p => p.Status == TaskStatus.PartialyCompleted || p.Status == TaskStatus.Closed);
        }

        private void ScheduleOrder(ManufacturingOrder mor, bool forward)
        {
            var order = (IManufacturingOrderTask)mor;
            var container = new SchedulingContainer(false);
            var paths = new PathRetriver();
            DateTime from = forward ? ((IBaseTask)mor).Start : ((IBaseTask)mor).Finish;
            if (!CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.IsValidDate(from))
                from = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDateTime(token);
            var starts = new Dictionary<IOperationTask, DateTime>();
            var ends = new Dictionary<IOperationTask, DateTime>();
            var path = forward ? paths.GetForwardCalculationPathExternal(order, container) : paths.GetBackwardCalculationPathExternal(order, container);
            foreach (ManufacturingOrderRoutingOperations operation in path)
            {
                if (forward)
                {
                    var before = paths.GetPredacessorsForTasks(operation, container).Where(ends.ContainsKey).Select(p => ends[p]).ToList();
                    DateTime start = before.Any() ? before.Max() : from;
                    starts[operation] = start;
                    ends[operation] = PlaceLines(mor, operation, start, true);
                }
                else
                {
                    var after = paths.GetSucessorsForTasks(operation, container).Where(starts.ContainsKey).Select(p => starts[p]).ToList();
                    DateTime end = after.Any() ? after.Min() : from;
                    ends[operation] = end;
                    starts[operation] = PlaceLines(mor, operation, end, false);
                }
                operation.U_OperStartDate = starts[operation].Date;
                operation.U_OperStartTime = starts[operation];
                operation.U_OperEndDate = ends[operation].Date;
                operation.U_OperEndTime = ends[operation];
            }
            ((IBaseTask)mor).Start = starts.Any() ? starts.Values.Min() : from;
            ((IBaseTask)mor).Finish = ends.Any() ? ends.Values.Max() : from;
        }

        /// <summary>
        /// Places the operation's active lines from its start (backward: up to its end), each on its
        /// resource's calendar, setup then run; answers the operation's end (backward: its start).
        /// </summary>
        private DateTime PlaceLines(ManufacturingOrder mor, ManufacturingOrderRoutingOperations operation, DateTime at, bool forward)
        {
            DateTime bound = at;
            int rtgOprCode = operation.U_RtgOprCode;
            foreach (ManufacturingOrderRoutingOperationResources line in mor.RoutingOperationResources)
            {
                if (!line.IsRowFilled() || line.U_RtgOprCode != rtgOprCode || line.U_Active == YesNoType.No)
                    continue;
                if (IsYes(line.FieldDictionary["U_Freeze"].Value))
                {
                    DateTime kept = forward ? At(line.U_RunEndDate, line.U_RunEndTime) : At(line.U_SetupStartDate, line.U_SetupStartTime);
                    bound = forward ? (kept > bound ? kept : bound) : (kept < bound ? kept : bound);
                    continue;
                }
                var calendar = new MultiResourceScheduler(token, new List<string> { line.U_RscCode });
                ResourceEffort effort = line.CalculateResurceEffort(line.U_Qty);
                DateTime setupStart, setupEnd, runStart, runEnd;
                if (forward)
                {
                    setupStart = calendar.GetWorkingMoment(at, true) ?? throw NoTime(line);
                    setupEnd = calendar.GetFinish(setupStart, effort.SetupTime) ?? throw NoTime(line);
                    runStart = effort.RunTime > TimeSpan.Zero ? calendar.GetWorkingMoment(setupEnd, true) ?? throw NoTime(line) : setupEnd;
                    runEnd = calendar.GetFinish(runStart, effort.RunTime) ?? throw NoTime(line);
                }
                else
                {
                    runEnd = calendar.GetWorkingMoment(at, false) ?? throw NoTime(line);
                    runStart = calendar.GetStart(runEnd, effort.RunTime) ?? throw NoTime(line);
                    setupEnd = effort.SetupTime > TimeSpan.Zero ? calendar.GetWorkingMoment(runStart, false) ?? throw NoTime(line) : runStart;
                    setupStart = calendar.GetStart(setupEnd, effort.SetupTime) ?? throw NoTime(line);
                }
                line.U_SetupStartDate = setupStart.Date;
                line.U_SetupStartTime = setupStart;
                line.U_SetupEndDate = setupEnd.Date;
                line.U_SetupEndTime = setupEnd;
                line.U_RunStartDate = runStart.Date;
                line.U_RunStartTime = runStart;
                line.U_RunEndDate = runEnd.Date;
                line.U_RunEndTime = runEnd;
                bound = forward ? (runEnd > bound ? runEnd : bound) : (setupStart < bound ? setupStart : bound);
            }
            return bound;
        }

        private static Exception NoTime(ManufacturingOrderRoutingOperationResources line)
        {
            return new InvalidOperationException(string.Format("The calendar of {0} leaves no time for its work.", line.U_RscCode));
        }

        // Y set (an empty freeze field would read as the enumeration's first member, Yes)
        private static bool IsYes(object value)
        {
            return value is YesNoType ? (YesNoType)value == YesNoType.Yes : Convert.ToString(value) == "Y";
        }

        private static DateTime At(DateTime date, DateTime time)
        {
            return date.Date + time.TimeOfDay;
        }
    }
}
