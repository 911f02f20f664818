using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Scheduling.Task;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The name (description) of the order's revision of its item; empty when none is found.</summary>
        string RevisionName { get; }

        double U_TotalQty { get; set; }

        IManufacturingOrderRoutingOperationRelations RoutingOperationRelations { get; }
    }

    public partial class ManufacturingOrder
    {
        private readonly ManufacturingOrderRoutingOperationRelations routingOperationRelations;

        public double U_TotalQty { get { return Get<double>(); } set { Set(value); } }

        public IManufacturingOrderRoutingOperationRelations RoutingOperationRelations
        {
            get { return routingOperationRelations; }
        }

        public string RevisionName
        {
            get
            {
                return CylaLia.ProcessForce.API.Tools.ItemUtils.ItemDetails.GetRevisionName(Token, U_ItemCode, U_Revision);
            }
        }

        /// <summary>
        /// Whether the order's schedule is to be made again: it is planned (not finished or closed)
        /// and an active resource line has no valid setup start. canEdit tells whether the chart may
        /// reschedule it: not frozen, not finished or closed.
        /// </summary>
        public bool RequiresRescheduling(ref bool canEdit)
        {
            bool done = U_Status == ManufacturingOrderStatus.Finished || U_Status == ManufacturingOrderStatus.Closed;
            canEdit = canEdit && !done && U_Freeze != YesNoType.Yes;
            if (done)
            {
                return false;
            }
            return RoutingOperationResources.Any(p => p.IsRowFilled() && p.U_Active != YesNoType.No
                && !CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.IsValidDate(p.U_SetupStartDate));
        }
    }

    public partial interface IManufacturingOrderRoutingOperations
    {
        int U_OprOverlayId { get; set; }
        double U_OprOverlayQty { get; set; }
        string U_BaseMorCode { get; set; }
        string U_BaseRevCode { get; set; }
        string U_BaseRtgCode { get; set; }
        int U_BaseRtgOprCode { get; set; }
        YesNoType U_IgnoreYield { get; set; }
        YesNoType U_HasRelations { get; set; }
        OperationRelationType U_RelationType { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperations
    {
        public int U_OprOverlayId { get { return Get<int>(); } set { Set(value); } }
        public double U_OprOverlayQty { get { return Get<double>(); } set { Set(value); } }
        public string U_BaseMorCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BaseRevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_BaseRtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseRtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public YesNoType U_IgnoreYield { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_HasRelations { get { return Get<YesNoType>(); } set { Set(value); } }
        public OperationRelationType U_RelationType { get { return Get<OperationRelationType>(); } set { Set(value); } }

        /// <summary>
        /// The quantity the operation is scheduled for: the quantity of its active machine (or
        /// subcontractor) resource line, else the order's quantity.
        /// </summary>
        public double GetCalucationQuantity()
        {
            var order = (IManufacturingOrder)MasterBean;
            var resource = order.RoutingOperationResources.Cast<ManufacturingOrderRoutingOperationResources>()
                .FirstOrDefault(p => p.IsRowFilled() && p.U_RtgOprCode == U_RtgOprCode
                    && (p.U_RscType == ResourceType.Machine || p.U_RscType == ResourceType.Subcontractor));
            return resource != null && resource.U_Qty > 0 ? resource.U_Qty : order.U_Quantity;
        }
    }

    public static partial class ManufacturingOrderRoutingOperationsExtensions
    {
        /// <summary>Whether a filled resource line of a machine or subcontractor belongs to the operation.</summary>
        public static bool HasMachineOrSubcontractor(this IManufacturingOrderRoutingOperations operation)
        {
            var order = (IManufacturingOrder)((ChildBeans)operation).MasterBean;
            int rtgOprCode = operation.U_RtgOprCode;
            return order.RoutingOperationResources.Any(p => p.IsRowFilled() && p.U_RtgOprCode == rtgOprCode
                && (p.U_RscType == ResourceType.Machine || p.U_RscType == ResourceType.Subcontractor));
        }
    }

    public partial interface IManufacturingOrderRoutingOperationResources
    {
        ResourceType U_RscType { get; set; }
        YesNoType U_Active { get; set; }
        DateTime U_SetupStartDate { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        private double receiptedQuantity;
        private TaskStatus status = TaskStatus.Planned;

        public ResourceType U_RscType { get { return Get<ResourceType>(); } set { Set(value); } }
        public YesNoType U_Active { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_Freeze { get { return Get<YesNoType>(); } set { Set(value); } }
        public YesNoType U_HasCycles { get { return Get<YesNoType>(); } set { Set(value); } }
        public double U_CycleCap { get { return Get<double>(); } set { Set(value); } }
        public int U_NrOfResources { get { return Get<int>(); } set { Set(value); } }
        public double U_Qty { get { return Get<double>(); } set { Set(value); } }
        public int U_MachineLineNum { get { return Get<int>(); } set { Set(value); } }
        public string U_MachineCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseRscLine { get { return Get<int>(); } set { Set(value); } }
        public double U_QueueTime { get { return Get<double>(); } set { Set(value); } }
        public double U_SetupTime { get { return Get<double>(); } set { Set(value); } }
        public double U_RunTime { get { return Get<double>(); } set { Set(value); } }
        public double U_StockTime { get { return Get<double>(); } set { Set(value); } }
        public RateType U_QueueRate { get { return Get<RateType>(); } set { Set(value); } }
        public RateType U_SetupRate { get { return Get<RateType>(); } set { Set(value); } }
        public RateType U_RunRate { get { return Get<RateType>(); } set { Set(value); } }
        public RateType U_StockRate { get { return Get<RateType>(); } set { Set(value); } }
        public DateTime U_QueueStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_QueueEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_SetupEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_RunEndTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockStartDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockStartTime { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockEndDate { get { return Get<DateTime>(); } set { Set(value); } }
        public DateTime U_StockEndTime { get { return Get<DateTime>(); } set { Set(value); } }

        /// <summary>The queue total of the line (U_QueueTotal, seconds).</summary>
        public TimeSpan U_QueueTotal { get { return Seconds("U_QueueTotal"); } set { SetSeconds("U_QueueTotal", value); } }
        public TimeSpan U_SetupTotal { get { return Seconds("U_SetupTotal"); } set { SetSeconds("U_SetupTotal", value); } }
        public TimeSpan U_RunTotal { get { return Seconds("U_RunTotal"); } set { SetSeconds("U_RunTotal", value); } }
        public TimeSpan U_StockTotal { get { return Seconds("U_StockTotal"); } set { SetSeconds("U_StockTotal", value); } }

        /// <summary>The earliest planned start of the line (queue, else setup), as scheduled.</summary>
        public DateTime OriginalMinStartTime
        {
            get
            {
                DateTime queue = At(U_QueueStartDate, U_QueueStartTime);
                DateTime setup = At(U_SetupStartDate, U_SetupStartTime);
                return CylaLia.Core.UI.Tools.DateAndTimeConversionsToolClass.IsValidDate(U_QueueStartDate) && queue < setup ? queue : setup;
            }
        }

        /// <summary>The quantity already receipted on the line's time recordings (ScheduleManager.FillReceiptedQtyOnMor).</summary>
        public double ReceiptedQuantity
        {
            get { return receiptedQuantity; }
            set { receiptedQuantity = value; }
        }

        /// <summary>The line's scheduling status (ScheduleManager.FillReceiptedQtyOnMor).</summary>
        public TaskStatus Status
        {
            get { return status; }
            set { status = value; }
        }

        private TimeSpan Seconds(string field)
        {
            if (!FieldDictionary.ContainsKey(field))
            {
                return TimeSpan.Zero;
            }
            object value = FieldDictionary[field].Value;
            return value == null ? TimeSpan.Zero : TimeSpan.FromSeconds(Convert.ToDouble(value));
        }

        private static DateTime At(DateTime date, DateTime time)
        {
            return new DateTime(date.Year, date.Month, date.Day, time.Hour, time.Minute, 0);
        }
    }

    /// <summary>Advanced relations between the order's routing operations (table DORBEFEN_MOR20).</summary>
    public interface IManufacturingOrderRoutingOperationRelations : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationRelations>
    {
        int U_BaseLine { get; set; }
        int U_POprLine { get; set; }
    }

    public class ManufacturingOrderRoutingOperationRelations : ChildBeans<IManufacturingOrderRoutingOperationRelations>, IManufacturingOrderRoutingOperationRelations
    {
        public ManufacturingOrderRoutingOperationRelations(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR20"; }
        }

        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
        public int U_POprLine { get { return Get<int>(); } set { Set(value); } }
    }
}
