/*
 * Turns due lines of PM schedules into maintenance orders, and moves each handled line on to its
 * next due moment. GenerateScheduledMaintainanceOrders collects the schedule codes, loads each
 * schedule and walks its serviced item lines. For each line that passes the filters, CreateOrder
 * builds an unsaved order from that line and from the schedule's child tables. Once the order is
 * added, the line records it and advances by one frequency. IsOpen loads a line's last order to
 * decide overlap. Failed loads, adds and saves, out-of-service schedules and lines with an open
 * last order go into one Result as errors or warnings while the loop goes on, and each schedule is
 * saved once after all its lines are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Enumerators;
using Order = CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder.MaintenanceOrder;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.Schedule
{
    /// <summary>
    /// Maintenance orders of PM schedules, written from its caller (the schedule screen's Run button):
    /// each serviced item line that is due makes one maintenance order, and the line moves on by
    /// its frequency.
    /// </summary>
    public static class MaintenanceOrderGenerator
    {
        /// <summary>
        /// For the schedule scheduleCode (all schedules of that manual trigger flag when empty): each
        /// line in service that is time based and whose trigger date and time is not after runDate
        /// gets one maintenance order (its item, the line's order settings, the schedule's tasks,
        /// checklist, materials and tools, scheduled from the required date). With nonOverlapping a
        /// line whose last order is not closed or cancelled gets none; without generateConnectedMIs
        /// only the lines of the header's item do.
        /// </summary>
        public static Result GenerateScheduledMaintainanceOrders(string token, bool nonOverlapping, bool generateConnectedMIs, DateTime runDate, string scheduleCode, bool manualTrigger)
        {
            var result = new Result();
            var codes = new List<string>();
            if (!string.IsNullOrEmpty(scheduleCode))
            {
                codes.Add(scheduleCode);
            }
            else
            {
                // With no code given, this reads the codes of every schedule row whose
                // U_ManualTrigger column equals "Y" or "N", matching the manualTrigger flag.
                var qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_OPMS";
                qm.SetSimpleResultFields(new string[] { "Code" });
                qm.SetSimpleWhereFields(new string[] { "U_ManualTrigger" });
                using (CTRecordset rs = qm.ExecuteSimpleParameters(token, manualTrigger ? "Y" : "N"))
                {
                    for (; !rs.EoF; rs.MoveNext())
                        codes.Add((string)rs.Fields.Item("Code").Value);
                }
            }
            foreach (string code in codes)
            {
                // A fresh schedule instance for each code keeps line cursors and pending changes
                // from carrying over between schedules.
                ISchedule schedule = UdoFactoryClass.CreateDocument(token, ObjectTypes.Schedule);
                // A nonzero return means the load failed. The error is recorded and the next code
                // is tried.
                if (schedule.GetByKey(code) != 0)
                {
                    result.Add(new Error(schedule.ErrorDescription));
                    continue;
                }
                if (schedule.U_OutOfService == "Y")
                {
                    result.Add(new Error(string.Format("PM schedule {0} is out of service.", code)) { IsWarning = true });
                    continue;
                }
                int created = 0;
                // Count is read again on every pass. Each step moves the shared ServicedMIs cursor
                // to the line being checked.
                for (int line = 0; line < schedule.ServicedMIs.Count; line++)
                {
                    IScheduleServicedMIs mi = schedule.ServicedMIs;
                    mi.SetCurrentLine(line);
                    // A line whose trigger date was never calculated (default value) is not
                    // considered due.
                    if (mi.U_OutOfService == "Y" || mi.U_TimeBased != "Y" || mi.U_CurrentTriggerDate == default(DateTime))
                        continue;
                    if (!generateConnectedMIs && mi.U_MICode != schedule.U_MICode)
                        continue;
                    // The date part of the trigger date is joined with the time of day of the
                    // trigger time. A trigger of 06:00 on some day is due for a runDate of 06:00
                    // or later that day, but not for 05:59.
                    if (mi.U_CurrentTriggerDate.Date + mi.U_CurrentTriggerTime.TimeOfDay > runDate)
                        continue;
                    // IsOpen is consulted only when a last order is recorded (DocEntry above 0).
                    // If that order cannot be loaded, the line is not held back.
                    if (nonOverlapping && mi.U_LastMODocEntry > 0 && IsOpen(token, mi.U_LastMODocEntry))
                    {
                        result.Add(new Error(string.Format("PM schedule {0} line {1}: the last maintenance order is still open.", code, line + 1)) { IsWarning = true });
                        continue;
                    }
                    // CreateOrder reads the line's current trigger and required values, so it must
                    // run before the line is advanced below.
                    Order order = CreateOrder(token, schedule, mi);
                    if (order.Add() != 0)
                    {
                        result.Add(new Error(order.ErrorDescription));
                        continue;
                    }
                    created++;
                    // Selects this line again so the writes that follow land on it.
                    mi.SetCurrentLine(line);
                    mi.U_LastMODocEntry = order.DocEntry;
                    mi.U_LastTriggerDate = mi.U_CurrentTriggerDate;
                    mi.U_LastTriggerTime = mi.U_CurrentTriggerTime;
                    mi.U_TriggeredBy = "T";
                    // The next required moment is one frequency after the old required moment, not
                    // after runDate. A line overdue by several periods therefore moves on by one
                    // period per run: required 08:00 with every 1 Day becomes 08:00 the following
                    // day.
                    DateTime next = ScheduleServicedMIs.AddPeriod(mi.U_RequiredDate.Date + mi.U_RequiredTime.TimeOfDay, mi.U_PerformEvery, mi.U_PerformEveryType);
                    mi.U_RequiredDate = next.Date;
                    mi.U_RequiredTime = next;
                    // Recomputes the trigger date and time from the new required moment less the
                    // line's frequency warning.
                    mi.CalculateCurrentTriggerDate();
                }
                // The schedule is saved only when at least one order was added. A line whose order
                // failed to add keeps its old values.
                if (created > 0 && schedule.Update() != 0)
                    result.Add(new Error(schedule.ErrorDescription));
            }
            return result;
        }

        /// <summary>
        /// Returns false when the order cannot be loaded, and true for any status other than Closed
        /// or Cancelled.
        /// </summary>
        private static bool IsOpen(string token, int docEntry)
        {
            Order last = UdoFactoryClass.CreateDocument(token, ObjectTypes.MaintenanceOrder);
            if (last.GetByKey(docEntry) != 0)
                return false;
            return last.U_MOStatus != MaintenanceOrderStatus.Closed && last.U_MOStatus != MaintenanceOrderStatus.Cancelled;
        }

        /// <summary>
        /// Builds the order without saving it; the caller adds it. Header fields come from the
        /// serviced item line, the material list and schedule link from the schedule, and the rows
        /// from its filled task, checklist, material and tool rows.
        /// </summary>
        private static Order CreateOrder(string token, ISchedule schedule, IScheduleServicedMIs mi)
        {
            Order order = UdoFactoryClass.CreateDocument(token, ObjectTypes.MaintenanceOrder);
            order.U_MICode = mi.U_MICode;
            order.U_MIName = mi.U_Description;
            order.U_MIClassCode = mi.U_MIClassCode;
            order.U_MICategoryCode = mi.U_MICategoryCode;
            order.U_TemplateMO = mi.U_MOTemplate;
            order.U_MOClassCode = mi.U_MOClassCode;
            order.U_MOCategoryCode = mi.U_MOCategoryCode;
            order.U_MOType = mi.U_MOType;
            order.U_MOStatus = mi.U_MOStatus;
            order.U_MOPriority = mi.U_MOPriority;
            order.U_AssignedTo = mi.U_AssignedTo;
            order.U_Duration = mi.U_MODuration;
            order.U_HoursPerDay = mi.U_HoursPerDay;
            order.U_SchStartDate = mi.U_RequiredDate;
            // The start time is stored as an hour-minute number: 14:05 becomes 14 * 100 + 5 =
            // 1405.
            order.U_SchStartTime = mi.U_RequiredTime.Hour * 100 + mi.U_RequiredTime.Minute;
            // Runs once the start date, start time, duration and hours per day above are in place.
            order.SetDefaultEndDate();
            order.U_MaterialListCode = schedule.U_MaterialListCode;
            order.U_MaterialListName = schedule.U_MaterialListName;
            order.U_MaterialListClass = schedule.U_MaterialListClass;
            order.U_PMSchedule = schedule.Code;
            order.U_PmSchType = mi.U_PMType;
            order.U_PmSchLineId = mi.U_LineNum;
            order.U_PmSchTriggerDate = mi.U_CurrentTriggerDate;
            order.U_PmSchTriggerTime = mi.U_CurrentTriggerTime;
            order.U_PmSchRequiredDate = mi.U_RequiredDate;
            order.U_PmSchRequiredTime = mi.U_RequiredTime;
            order.U_PmSchTimeBased = mi.U_TimeBased;
            // The same "T" marker is written to the line's U_TriggeredBy once the order is added.
            order.U_PmSchTriggeredBy = "T";
            // Collects the schedule task LineIds in the order their rows are copied, so a list
            // position plus one gives the order task's sequence.
            var taskLines = new List<int>();
            foreach (IScheduleTasks task in schedule.Tasks.Where(t => ((ChildBeans)(object)t).IsRowFilled()))
            {
                taskLines.Add(task.U_LineNum);
                order.Tasks.Add();
                order.Tasks.U_Sequence = taskLines.Count;
                order.Tasks.U_TaskCode = task.U_TaskCode;
                order.Tasks.U_TaskName = task.U_TaskName;
                order.Tasks.U_Trade = task.U_Trade;
                order.Tasks.U_EstimatedDuration = task.U_EstimatedDuration;
                order.Tasks.U_PeopleRequired = task.U_PeopleRequired;
            }
            foreach (IScheduleChecklists check in schedule.Checklists.Where(c => ((ChildBeans)(object)c).IsRowFilled()))
            {
                order.Checklists.Add();
                // The schedule checklist keeps a task LineId. It becomes the matching order task
                // sequence: with task LineIds 3 and 5 copied, 5 maps to 2, and a LineId not in the
                // list maps to IndexOf's -1 + 1 = 0.
                order.Checklists.U_TaskLineNum = taskLines.IndexOf(check.U_TaskLineNum) + 1;
                order.Checklists.U_Sequence = check.U_Sequence;
                order.Checklists.U_CheckCode = check.U_CheckCode;
                order.Checklists.U_CheckScope = check.U_CheckScope;
                order.Checklists.U_Type = check.U_Type;
                order.Checklists.U_RequiredEntry = check.U_RequiredEntry;
                order.Checklists.U_MeterType = check.U_MeterType;
                order.Checklists.U_Findings = check.U_Findings;
                order.Checklists.U_MICode = check.U_MICode;
                order.Checklists.U_Remarks = check.U_Remarks;
            }
            foreach (IScheduleMaterials material in schedule.Materials.Where(m => ((ChildBeans)(object)m).IsRowFilled()))
            {
                order.Materials.Add();
                order.Materials.U_ItemCode = material.U_ItemCode;
                order.Materials.U_RevisionCode = material.U_RevisionCode;
                order.Materials.U_ItemName = material.U_ItemName;
                order.Materials.U_Quantity = material.U_Quantity;
                order.Materials.U_UoM = material.U_UoM;
                order.Materials.U_WhsCode = material.U_WhsCode;
                order.Materials.U_IssueType = material.U_IssueType;
            }
            foreach (IScheduleTools tool in schedule.Tools.Where(t => ((ChildBeans)(object)t).IsRowFilled()))
            {
                order.Tools.Add();
                order.Tools.U_ItemCode = tool.U_ItemCode;
                order.Tools.U_ItemName = tool.U_ItemName;
                order.Tools.U_MICode = tool.U_MICode;
                order.Tools.U_MIName = tool.U_MIName;
                order.Tools.U_SerialNo = tool.U_SerialNo;
                order.Tools.U_Description = tool.U_Description;
                order.Tools.U_Hours = tool.U_Hours;
                order.Tools.U_Quantity = tool.U_Quantity;
                order.Tools.U_TotalHours = tool.U_TotalHours;
            }
            return order;
        }
    }
}

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    // The order's tie to the PM schedule line that made it (001's order fields PMSchedule, PmSch...).
    public partial class MaintenanceOrder
    {
        /// <summary>
        /// Set by CreateOrder from the schedule line before that line advances, so they keep the
        /// trigger and required values the order was made for.
        /// </summary>
        public string U_PMSchedule { get { return Get<string>(); } set { Set(value); } }
        public string U_PmSchType { get { return Get<string>(); } set { Set(value); } }
        public int U_PmSchLineId { get { return Get<int>(); } set { Set(value); } }
        public DateTime U_PmSchTriggerDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_PmSchTriggerTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_PmSchRequiredDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_PmSchRequiredTime { get { return Get<DateTime>(); } set { Set(value); } }
        public string U_PmSchTimeBased { get { return Get<string>(); } set { Set(value); } }
        public string U_PmSchTriggeredBy { get { return Get<string>(); } set { Set(value); } }
    }
}
