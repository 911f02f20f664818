using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>Properties of the routing operations' resource lines (table DORBEFEN_MOR17).</summary>
        IManufacturingOrderRoutingOperationResourceProperties RoutingOperationResourceProperties { get; }
    }

    public partial class ManufacturingOrder
    {
        private readonly ManufacturingOrderRoutingOperationResourceProperties routingOperationResourceProperties;

        public IManufacturingOrderRoutingOperationResourceProperties RoutingOperationResourceProperties
        {
            get { return routingOperationResourceProperties; }
        }

        /// <summary>
        /// Brings the order's scheduling summary in line with its resource lines (the scheduling
        /// board writes the lines' times, then saves): each routing operation with active lines
        /// runs from its lines' earliest start (queue, else setup) to their latest end (stock, else
        /// run), and the order's planned start and end and its absolute manufacturing time span
        /// its operations.
        /// </summary>
        public void UpdateSchedulingInfo()
        {
            var lines = RoutingOperationResources.Cast<ManufacturingOrderRoutingOperationResources>()
                .Where(p => p.IsRowFilled() && p.U_Active != YesNoType.No).ToList();
            var starts = new List<DateTime>();
            var ends = new List<DateTime>();
            foreach (ManufacturingOrderRoutingOperations operation in RoutingOperations)
            {
                if (!operation.IsRowFilled())
                {
                    continue;
                }
                int rtgOprCode = operation.U_RtgOprCode;
                var operationLines = lines.Where(p => p.U_RtgOprCode == rtgOprCode).ToList();
                if (operationLines.Any())
                {
                    DateTime start = operationLines.Min(p => p.OriginalMinStartTime);
                    DateTime end = operationLines.Max(p => LineEnd(p));
                    operation.U_OperStartDate = start.Date;
                    operation.U_OperStartTime = start;
                    operation.U_OperEndDate = end.Date;
                    operation.U_OperEndTime = end;
                    operation.U_TotalSeconds = (int)(end - start).TotalSeconds;
                }
                if (DateAndTimeConversionsToolClass.IsValidDate(operation.U_OperStartDate))
                {
                    starts.Add(DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(operation.U_OperStartDate, operation.U_OperStartTime));
                    ends.Add(DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(operation.U_OperEndDate, operation.U_OperEndTime));
                }
            }
            if (!starts.Any())
            {
                return;
            }
            DateTime orderStart = starts.Min();
            DateTime orderEnd = ends.Max();
            U_PlannedStartDate = orderStart.Date;
            ((IManufacturingOrder)this).U_PlannedStartTime = orderStart;
            U_PlannedEndDate = orderEnd.Date;
            ((IManufacturingOrder)this).U_PlannedEndTime = orderEnd;
            U_AbsManTime = orderEnd - orderStart;
        }

        // the stock end when the line has one, else its run end
        private static DateTime LineEnd(ManufacturingOrderRoutingOperationResources line)
        {
            DateTime run = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(line.U_RunEndDate, line.U_RunEndTime);
            DateTime stock = DateAndTimeConversionsToolClass.MergeDateAndTimeObjectsIntoOne(line.U_StockEndDate, line.U_StockEndTime);
            return DateAndTimeConversionsToolClass.IsValidDate(line.U_StockEndDate) && stock > run ? stock : run;
        }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        /// <summary>The line's whole time (U_TotalSeconds, seconds): queue, setup, run and stock.</summary>
        public TimeSpan U_TotalSeconds { get { return Seconds("U_TotalSeconds"); } set { SetSeconds("U_TotalSeconds", value); } }

        private void SetSeconds(string field, TimeSpan value)
        {
            FieldDictionary[field].Value = (int)Math.Round(value.TotalSeconds);
        }
    }

    /// <summary>Properties of the routing operations' resource lines (table DORBEFEN_MOR17); as a collection, the current line.</summary>
    public interface IManufacturingOrderRoutingOperationResourceProperties : IUDOChildBean, IEnumerable<IManufacturingOrderRoutingOperationResourceProperties>
    {
        string U_RtgCode { get; set; }
        int U_RtgOprCode { get; set; }
        string U_OprCode { get; set; }
        int U_RtOpRscCode { get; set; }
        string U_PrpCode { get; set; }
        ConditionType U_PrpConType { get; set; }
        double U_PrpConValue { get; set; }
        double U_PrpConValueTo { get; set; }
        string U_UnitOfMeasure { get; set; }
        string U_WordCode { get; set; }
        string U_Remarks { get; set; }
        bool IsRowFilled();
    }

    public class ManufacturingOrderRoutingOperationResourceProperties : ChildBeans<IManufacturingOrderRoutingOperationResourceProperties>, IManufacturingOrderRoutingOperationResourceProperties
    {
        public ManufacturingOrderRoutingOperationResourceProperties(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MOR17"; }
        }

        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtgOprCode { get { return Get<int>(); } set { Set(value); } }
        public string U_OprCode { get { return Get<string>(); } set { Set(value); } }
        public int U_RtOpRscCode { get { return Get<int>(); } set { Set(value); } }
        public string U_PrpCode { get { return Get<string>(); } set { Set(value); } }
        public ConditionType U_PrpConType { get { return Get<ConditionType>(); } set { Set(value); } }
        public double U_PrpConValue { get { return Get<double>(); } set { Set(value); } }
        public double U_PrpConValueTo { get { return Get<double>(); } set { Set(value); } }
        public string U_UnitOfMeasure { get { return Get<string>(); } set { Set(value); } }
        public string U_WordCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
    }
}
