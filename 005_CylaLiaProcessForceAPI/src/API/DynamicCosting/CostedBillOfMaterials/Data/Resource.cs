using System.Linq;
using CylaLia.ProcessForce.API.Costing.Performers;

namespace CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data
{
    /// <summary>The resource costing's rates of a resource in the cost category, per time type (RCT1 QT/ST/RT/TT).</summary>
    public class ResourceCostValues
    {
        internal readonly double[] HourRates = new double[4];
        internal readonly double[] FixedOverHeads = new double[4];
        internal readonly double[] VariableOverHeads = new double[4];

        public double QueueHourlyRate { get { return HourRates[0]; } }
        public double SetupHourlyRate { get { return HourRates[1]; } }
        public double RunHourlyRate { get { return HourRates[2]; } }
        public double StockHourlyRate { get { return HourRates[3]; } }
    }

    /// <summary>
    /// A resource of an operation in the costed tree (@DORBEFEN_BOM16). Its time of each type (queue, setup, run,
    /// stock) for a batch follows the roll-up's rule (units FS/FM/FH per batch, SPP/MPP/HPP per piece, PPS/PPM/PPH
    /// pieces per time, over the number of resources, cycles rounded up), costed at the type's hour rate, fixed
    /// and variable overhead. Dynamic costs are per unit of the bill for the batch size given, over the good
    /// quantity (the batch times the bill's yield, unless the operation ignores it); static costs and times are
    /// those of a batch of the bill's quantity without yield (as the roll-up stores them), per unit of the final good.
    /// </summary>
    public class Resource
    {
        private const int Queue = 0, Setup = 1, Run = 2, Stock = 3;
        private const int Rate = 0, Fixed = 1, Variable = 2;

        public Resource()
        {
            Guid = System.Guid.NewGuid().ToString();
            ParentGuid = string.Empty;
            Costing = new ResourceCostValues();
        }

        public string Guid { get; set; }
        public string ParentGuid { get; set; }
        public bool IsCollapsed { get; set; }
        public bool IsHidden { get; set; }
        public string ResourceCode { get; set; }
        public string ResourceName { get; set; }
        /// <summary>The unit of the run time (FS, SPP, PPH, ...).</summary>
        public string RunRate { get { return System.Convert.ToString(Times[4]); } }
        public ResourceCostValues Costing { get; private set; }

        /// <summary>The times as the roll-up reads them: queue, setup, run, stock (unit, time each), cycles, cycle capacity, resources.</summary>
        internal object[] Times { get; set; }
        /// <summary>The bill's quantity, the batch its static costs are for.</summary>
        internal double StaticBatchSize { get; set; }
        /// <summary>Units of the bill in one unit of the final good.</summary>
        internal double Multiplier { get; set; }

        public double QueueTimeInSeconds { get { return StaticSeconds(Queue); } }
        public double SetupTimeInSeconds { get { return StaticSeconds(Setup); } }
        public double RunTimeInSeconds { get { return StaticSeconds(Run); } }
        public double StockTimeInSeconds { get { return StaticSeconds(Stock); } }
        public double QueueTimeInHours { get { return QueueTimeInSeconds / 3600; } }
        public double SetupTimeInHours { get { return SetupTimeInSeconds / 3600; } }
        public double RunTimeInHours { get { return RunTimeInSeconds / 3600; } }
        public double StockTimeInHours { get { return StockTimeInSeconds / 3600; } }

        public double GetAtlQueueCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Queue, Rate, batchSize, operation, yield, Times); }
        public double GetFixedQueueCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Queue, Fixed, batchSize, operation, yield, Times); }
        public double GetVariableQueueCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Queue, Variable, batchSize, operation, yield, Times); }
        public double GetAtlSetupCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Setup, Rate, batchSize, operation, yield, Times); }
        public double GetFixedSetupCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Setup, Fixed, batchSize, operation, yield, Times); }
        public double GetVariableSetupCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Setup, Variable, batchSize, operation, yield, Times); }
        public double GetAtlStockCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Stock, Rate, batchSize, operation, yield, Times); }
        public double GetFixedStockCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Stock, Fixed, batchSize, operation, yield, Times); }
        public double GetVariableStockCosts(double batchSize, Operation operation, double yield, bool isDynamic) { return Cost(Stock, Variable, batchSize, operation, yield, Times); }
        public double GetAtlRunCosts(double batchSize, string runRate, Operation operation, double yield, double parentQty, bool isDynamic) { return Cost(Run, Rate, batchSize, operation, yield, WithRunRate(runRate)); }
        public double GetFixedRunCosts(double batchSize, string runRate, Operation operation, double yield, double parentQty, bool isDynamic) { return Cost(Run, Fixed, batchSize, operation, yield, WithRunRate(runRate)); }
        public double GetVariableRunCosts(double batchSize, string runRate, Operation operation, double yield, double parentQty, bool isDynamic) { return Cost(Run, Variable, batchSize, operation, yield, WithRunRate(runRate)); }

        public double GetAtlResourceCosts(double batchSize, Operation operation, double yield, double parentQty, bool isDynamic) { return Sum(Rate, batchSize, operation, yield); }
        public double GetAtlFixedOverHeadCosts(double batchSize, Operation operation, double yield, double parentQty, bool isDynamic) { return Sum(Fixed, batchSize, operation, yield); }
        public double GetAtlVariableOverHeadCosts(double batchSize, Operation operation, double yield, double parentQty, bool isDynamic) { return Sum(Variable, batchSize, operation, yield); }

        public double GetStaticAtlQueueCosts() { return StaticCost(Queue, Rate); }
        public double GetStaticFixedQueueCosts() { return StaticCost(Queue, Fixed); }
        public double GetStaticVariableQueueCosts() { return StaticCost(Queue, Variable); }
        public double GetStaticAtlSetupCosts() { return StaticCost(Setup, Rate); }
        public double GetStaticFixedSetupCosts() { return StaticCost(Setup, Fixed); }
        public double GetStaticVariableSetupCosts() { return StaticCost(Setup, Variable); }
        public double GetStaticAtlRunCosts() { return StaticCost(Run, Rate); }
        public double GetStaticFixedRunCosts() { return StaticCost(Run, Fixed); }
        public double GetStaticVariableRunCosts() { return StaticCost(Run, Variable); }
        public double GetStaticAtlStockCosts() { return StaticCost(Stock, Rate); }
        public double GetStaticFixedStockCosts() { return StaticCost(Stock, Fixed); }
        public double GetStaticVariableStockCosts() { return StaticCost(Stock, Variable); }
        public double GetStaticAtlResourceCosts() { return Enumerable.Range(0, 4).Sum(type => StaticCost(type, Rate)); }
        public double GetStaticAtlFixedOverHeadCosts() { return Enumerable.Range(0, 4).Sum(type => StaticCost(type, Fixed)); }
        public double GetStaticAtlVariableOverHeadCosts() { return Enumerable.Range(0, 4).Sum(type => StaticCost(type, Variable)); }

        private double Sum(int part, double batchSize, Operation operation, double yield)
        {
            return Enumerable.Range(0, 4).Sum(type => Cost(type, part, batchSize, operation, yield, Times));
        }

        private double StaticCost(int type, int part)
        {
            return Cost(type, part, StaticBatchSize, null, 0, Times) * Multiplier;
        }

        private double StaticSeconds(int type)
        {
            double batch = StaticBatchSize > 0 ? StaticBatchSize : 1;
            return RollUpPerformer.Seconds(type, Times, batch) / batch * Multiplier;
        }

        private double Cost(int type, int part, double batchSize, Operation operation, double yield, object[] times)
        {
            double batch = batchSize > 0 ? batchSize : 1;
            double good = batch * ((operation != null && operation.IgnoreYield) || yield <= 0 ? 1 : yield / 100);
            double hours = RollUpPerformer.Seconds(type, times, batch) / 3600;
            double[] rates = part == Rate ? Costing.HourRates : part == Fixed ? Costing.FixedOverHeads : Costing.VariableOverHeads;
            return hours * rates[type] / good;
        }

        private object[] WithRunRate(string runRate)
        {
            object[] times = (object[])Times.Clone();
            times[4] = runRate;
            return times;
        }
    }
}
