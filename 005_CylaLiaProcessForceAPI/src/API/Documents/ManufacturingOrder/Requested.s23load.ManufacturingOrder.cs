using System;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrderRoutingOperationResources
    {
        int U_NrOfResources { get; set; }
        double U_Qty { get; set; }
        int U_MachineLineNum { get; set; }
        DateTime U_SetupStartTime { get; set; }
        DateTime U_SetupEndDate { get; set; }
        DateTime U_SetupEndTime { get; set; }
        DateTime U_RunStartDate { get; set; }
        DateTime U_RunStartTime { get; set; }
        DateTime U_RunEndDate { get; set; }
        DateTime U_RunEndTime { get; set; }
        string ResourceName { get; }
    }

    /// <summary>A resource line's setup and run time for a quantity.</summary>
    public class ResourceEffort
    {
        public TimeSpan SetupTime { get; set; }

        public TimeSpan RunTime { get; set; }
    }

    public partial class ManufacturingOrderRoutingOperationResources
    {
        /// <summary>The order the line belongs to.</summary>
        public UDOBean BaseUdo
        {
            get { return MasterBean; }
        }

        /// <summary>The resource's name (U_RscName of the resource).</summary>
        public string ResourceName
        {
            get { return QueryManager.ExecuteSimpleQuery<string>(MasterBean.Token, "@DORBEFEN_ORSC", "U_RscName", "U_RscCode", U_RscCode) ?? string.Empty; }
        }

        /// <summary>The routing operation of the order the line belongs to (the same U_RtgOprCode).</summary>
        public ManufacturingOrderRoutingOperations ParentOperation
        {
            get
            {
                int rtgOprCode = U_RtgOprCode;
                return ((IManufacturingOrder)MasterBean).RoutingOperations.Cast<ManufacturingOrderRoutingOperations>().FirstOrDefault(p => p.U_RtgOprCode == rtgOprCode);
            }
        }

        /// <summary>
        /// The line's setup and run time for the quantity, by their rates as the scheduling board's
        /// tasks count them (002 TaskItem.ComputeTimeSpan): fixed times as they are, times per piece
        /// and pieces per time over the quantity per resource, the run in cycles when the line has them.
        /// </summary>
        public ResourceEffort CalculateResurceEffort(double quantity)
        {
            return new ResourceEffort
            {
                SetupTime = ComputeTimeSpan(U_SetupRate, U_SetupTime, quantity, false, U_CycleCap, U_NrOfResources),
                RunTime = ComputeTimeSpan(U_RunRate, U_RunTime, quantity, HasCycles, U_CycleCap, U_NrOfResources),
            };
        }

        // Y in U_HasCycles (an empty field would read as the enumeration's first member, Yes)
        private bool HasCycles
        {
            get { return FieldDictionary.ContainsKey("U_HasCycles") && Convert.ToString(FieldDictionary["U_HasCycles"].Value) == "Y"; }
        }

        private static TimeSpan ComputeTimeSpan(RateType rateType, double timeValue, double quantity, bool hasCycles, double cycleCapacity, int numberOfResources)
        {
            double perResource = quantity / (numberOfResources > 0 ? numberOfResources : 1);
            if (hasCycles)
            {
                if (cycleCapacity == 0)
                    return TimeSpan.Zero;
                double cycles = Math.Ceiling(perResource / cycleCapacity);
                switch (rateType)
                {
                    case RateType.FixedSeconds: return TimeSpan.FromSeconds(cycles * timeValue);
                    case RateType.FixedMinutes: return TimeSpan.FromSeconds(cycles * timeValue * 60);
                    case RateType.FixedHours: return TimeSpan.FromSeconds(cycles * timeValue * 3600);
                    default: return TimeSpan.Zero;
                }
            }
            switch (rateType)
            {
                case RateType.FixedSeconds: return TimeSpan.FromSeconds(timeValue);
                case RateType.FixedMinutes: return TimeSpan.FromSeconds(timeValue * 60);
                case RateType.FixedHours: return TimeSpan.FromSeconds(timeValue * 3600);
                case RateType.SecondsPerPiece: return TimeSpan.FromSeconds(timeValue * perResource);
                case RateType.MinutesPerPiece: return TimeSpan.FromSeconds(timeValue * perResource * 60);
                case RateType.HoursPerPiece: return TimeSpan.FromSeconds(timeValue * perResource * 3600);
                case RateType.PiecesPerSecond: return timeValue == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(perResource / timeValue);
                case RateType.PiecesPerMinute: return timeValue == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(perResource / timeValue * 60);
                case RateType.PiecesPerHour: return timeValue == 0 ? TimeSpan.Zero : TimeSpan.FromSeconds(perResource / timeValue * 3600);
                default: return TimeSpan.Zero;
            }
        }
    }
}
