/*
 * Keeps the state behind a schedule result form and a per-order property bag holding each
 * manufacturing order's planning date and reschedule flag. InitAttachedProperies fetches task
 * statuses for all orders in Results in one call, fills the bag for every order and gives each a
 * new GUID key. UpdateAttachedProperies adds entries only for orders not yet in the bag, and
 * UpdateSingleAttachedPropertiesFromAddRows adds one order. GetAttachedProperty reads the bag
 * back. Results must be set before any of the fill methods run.
 */
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using System;
using System.Collections.Generic;
using System.Linq;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Extensibility;
using CylaLia.ProcessForce.Tools.Validators;
using CylaLia.ProcessForce.API.Scheduling;
using CylaLia.ProcessForce.API.Scheduling.Helpers;

namespace CylaLia.ProcessForce.Tools.Schedule
{
    [Log(AttributeExclude = true, AttributePriority = -1)]
    partial class ScheduleResultModel
    {
        internal LoadReportModel loadReportModel { get; set; }
        internal Mode Mode { get; set; }
        internal ScheduleResults Results { get; set; }
        internal bool LocksemiQuantity { get; set; }
        internal PF_MORSchedulingMthd SchMethod { get; set; }
        internal DateTime PlanningDate { get; set; }
        private string FormUID { get; set; }
        internal bool LinkChilds { get; set; }
        [DoNotLog]
        internal Dictionary<IManufacturingOrder, Dictionary<string, object>> AttachedProperties = new Dictionary<IManufacturingOrder, Dictionary<string, object>>();
        Dictionary<string, (string type, string edit)> _udfMetadataCache = new Dictionary<string, (string type, string edit)>();

        internal const string PlanningDatePropertyName = "PlanningDate";
        internal const string Reschdeuled = "Resch";
        public List<OrderData> MRPData;
        internal string parentOMRPFormID;
        public bool IsFromMrp { get; internal set; }
        public bool IsFromSalesOrder { get; internal set; }
       
        private CylaLia.Core.UI.Tools.DateTimeFormattingSapSettings dateTimeFormattingInfo;
        /// <summary>
        /// Date formatting settings are read from the UI connection once, when the model is built.
        /// </summary>
        public ScheduleResultModel(Mode mode, SAPbouiCOM.Form frm, bool lockSemiQuantity = true)
        {
            FormUID = frm.UniqueID;
            Mode = mode;
            LocksemiQuantity = lockSemiQuantity;
            dateTimeFormattingInfo=Core.UI.Tools.DateTimeFormattingSapSettings.InitializeFromUIConnection();
        }
        internal void InitAttachedProperies()
        {

            // Only saved orders, with DocEntry above zero, are looked up.
            var morids = Results.Results.Where(p => p.DocEntry > 0).Select(p => p.DocEntry).ToList();
            // When no order is saved, -1 is added so the status lookup never receives an empty
            // list.
            if (morids.Count == 0)
                morids.Add(-1);

            var taskstatuses = TaskStatusHelper.GetTaskStatusForMors("", morids);
            foreach (var item in Results.Results)
            {
                var posInfo = new Dictionary<string, object>();
                posInfo.Add(PlanningDatePropertyName, GetPlaningDateForItem(item));
                posInfo.Add(Reschdeuled, Reshceduled(item, taskstatuses));

                this.AttachedProperties.Add(item, posInfo);

                // Assumes every result is the concrete ManufacturingOrder type; each call replaces
                // Key with a fresh GUID string.
                var tt = item as API.Documents.ManufacturingOrder.ManufacturingOrder;
                var guid = System.Guid.NewGuid();
                tt.Key = guid.ToString();
            }
        }

        internal void UpdateSingleAttachedPropertiesFromAddRows(API.Documents.ManufacturingOrder.ManufacturingOrder udo)
        {
            var posInfo = new Dictionary<string, object>();
            posInfo.Add(PlanningDatePropertyName, GetPlaningDateForItem(udo));
            // The status list is built from this single order instead of being queried for the
            // whole result set.
            posInfo.Add(Reschdeuled, Reshceduled(udo, new List<TaskStatusHelper>() { TaskStatusHelper.MakeTaskStatusObjectFromSingleMOR("", udo) }));

            this.AttachedProperties.Add(udo, posInfo);

        }
        internal void UpdateAttachedProperies()
        {
            // Unlike the init path, DocEntry zero is included; if no order qualifies, nothing is
            // added.
            var morids = Results.Results.Where(p => p.DocEntry >= 0).Select(p => p.DocEntry).ToList();

            if (morids.Count > 0)
            {
                var taskstatuses = TaskStatusHelper.GetTaskStatusForMors("", morids);
                // Orders that already have an entry keep their earlier values.
                foreach (var item in Results.Results.Where(p => !(AttachedProperties.ContainsKey(p))))
                {
                    var posInfo = new Dictionary<string, object>();
                    posInfo.Add(PlanningDatePropertyName, GetPlaningDateForItem(item));
                    posInfo.Add(Reschdeuled, Reshceduled(item, taskstatuses));
                    this.AttachedProperties.Add(item, posInfo);
                }
            }
        }
        private bool Reshceduled(IManufacturingOrder mor, List<TaskStatusHelper> timeinfo)
        {
            // An unsaved order (DocEntry zero or below) counts as not rescheduled, and the status
            // list is not consulted.
            if (mor.DocEntry <= 0)
                return false;
            // The flag is whatever ScheduleManager.FillReceiptedQtyOnMor returns for the order,
            // which is passed by ref.
            return ScheduleManager.FillReceiptedQtyOnMor(ref mor, timeinfo);
        }
        private DateTime GetPlaningDateForItem(IManufacturingOrder mor)
        {
            // A root order has no parents, or an empty parent list; the cast assumes the concrete
            // type.
            if ((mor as API.Documents.ManufacturingOrder.ManufacturingOrder).Parents == null || (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).Parents.Count == 0)
            {
                // Forward-scheduled roots use the required date as is.
                if (mor.U_SchedulingMtd == PF_MORSchedulingMthd.Forward)
                    return mor.U_RequiredDate;

                var dt = mor.U_PlannedStartDate;
                var time = mor.U_PlannedStartTime;
                // Seconds are dropped: a planned start time of 14:37:52 yields 14:37:00 on the
                // planned start day.
                return new DateTime(dt.Year, dt.Month, dt.Day, time.Hour, time.Minute, 0);

            }
            List<DateTime> parentPlanningDates = new List<DateTime>();
            foreach (API.Documents.ManufacturingOrder.ManufacturingOrder item in (mor as API.Documents.ManufacturingOrder.ManufacturingOrder).Parents)
            {
                // Recurses up the parent chain, so each date ultimately comes from a root order.
                parentPlanningDates.Add(GetPlaningDateForItem(item));
            }
            if (mor.U_SchedulingMtd == PF_MORSchedulingMthd.Forward)
                return parentPlanningDates.Max();
            else
                return parentPlanningDates.Min();
        }
        [Log("extreeme")]
        public dynamic GetAttachedProperty(IManufacturingOrder mor, string PropertyName)
        {
            // A missing order raises a plain Exception; an unknown property name raises
            // KeyNotFoundException from the inner dictionary. The value comes back as dynamic, a
            // DateTime or a bool depending on the key.
            if (!AttachedProperties.ContainsKey(mor))
                throw new Exception("Cannot Find obect");
            return AttachedProperties[mor][PropertyName];
        }


    }
}
