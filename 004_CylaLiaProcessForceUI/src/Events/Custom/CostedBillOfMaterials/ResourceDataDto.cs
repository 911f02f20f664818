/*
 * Holds the resource data behind one costing line as a flat set of mutable properties. The fields
 * fall into four parallel groups: queue, setup, run and stock. Each group has the same seven
 * members: a rate and a cost rate kept as strings, a time and an hour rate as doubles, and FixOH,
 * VarOH and a cost total as decimals. HasCycles, CycleCap and NrResources sit outside the groups.
 * Nothing is computed or validated here; every property reads and writes its backing field
 * directly.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.CostedBillOfMaterials
{
    public class ResourceDataDto
    {
        /// <summary>
        /// Queue group; the setup, run and stock groups below repeat this exact order of names and
        /// types.
        /// </summary>
        private string _queueRate;
        private double _queueTime;
        /// <summary>
        /// Rate values here are strings while the hour rate beside them is a double; no conversion
        /// between the two happens in this class.
        /// </summary>
        private string _queueCostRate;
        private double _queueHourRate;
        private decimal _queueFixOH;
        private decimal _queueVarOH;
        /// <summary>
        /// The cost total is not derived from time, hour rate, FixOH or VarOH; it keeps whatever
        /// value the caller assigns, 0 if never set.
        /// </summary>
        private decimal _queueCostTotal;
        private string _setupRate;
        private double _setupTime;
        private string _setupCostRate;
        private double _setupHourRate;
        private decimal _setupFixOH;
        private decimal _setupVarOH;
        private decimal _setupCostTotal;
        private string _runRate;
        private double _runTime;
        private string _runCostRate;
        private double _runHourRate;
        private decimal _runFixOH;
        private decimal _runVarOH;
        private decimal _runCostTotal;
        private string _stockRate;
        private double _stockTime;
        private string _stockCostRate;
        private double _stockHourRate;
        private decimal _stockFixOH;
        private decimal _stockVarOH;
        private decimal _stockCostTotal;
        /// <summary>
        /// HasCycles is a string, not a bool, and is null until set, so callers compare its text
        /// themselves.
        /// </summary>
        private string _hasCycles;
        private double _cycleCap;
        /// <summary>
        /// NrResources defaults to 0 when never assigned, so a reader cannot tell an unset count
        /// from a real zero.
        /// </summary>
        private int _nrResources;

        public string QueueRate { get => _queueRate; set => _queueRate = value; }
        public double QueueTime { get => _queueTime; set => _queueTime = value; }
        public string QueueCostRate { get => _queueCostRate; set => _queueCostRate = value; }
        public double QueueHourRate { get => _queueHourRate; set => _queueHourRate = value; }
        public decimal QueueFixOH { get => _queueFixOH; set => _queueFixOH = value; }
        public decimal QueueVarOH { get => _queueVarOH; set => _queueVarOH = value; }
        public decimal QueueCostTotal { get => _queueCostTotal; set => _queueCostTotal = value; }
        public string SetupRate { get => _setupRate; set => _setupRate = value; }
        public double SetupTime { get => _setupTime; set => _setupTime = value; }
        public string SetupCostRate { get => _setupCostRate; set => _setupCostRate = value; }
        public double SetupHourRate { get => _setupHourRate; set => _setupHourRate = value; }
        public decimal SetupFixOH { get => _setupFixOH; set => _setupFixOH = value; }
        public decimal SetupVarOH { get => _setupVarOH; set => _setupVarOH = value; }
        public decimal SetupCostTotal { get => _setupCostTotal; set => _setupCostTotal = value; }
        public string RunRate { get => _runRate; set => _runRate = value; }
        public double RunTime { get => _runTime; set => _runTime = value; }
        public string RunCostRate { get => _runCostRate; set => _runCostRate = value; }
        public double RunHourRate { get => _runHourRate; set => _runHourRate = value; }
        public decimal RunFixOH { get => _runFixOH; set => _runFixOH = value; }
        public decimal RunVarOH { get => _runVarOH; set => _runVarOH = value; }
        public decimal RunCostTotal { get => _runCostTotal; set => _runCostTotal = value; }
        public string StockRate { get => _stockRate; set => _stockRate = value; }
        public double StockTime { get => _stockTime; set => _stockTime = value; }
        public string StockCostRate { get => _stockCostRate; set => _stockCostRate = value; }
        public double StockHourRate { get => _stockHourRate; set => _stockHourRate = value; }
        public decimal StockFixOH { get => _stockFixOH; set => _stockFixOH = value; }
        public decimal StockVarOH { get => _stockVarOH; set => _stockVarOH = value; }
        public decimal StockCostTotal { get => _stockCostTotal; set => _stockCostTotal = value; }
        public string HasCycles { get => _hasCycles; set => _hasCycles = value; }
        public double CycleCap { get => _cycleCap; set => _cycleCap = value; }
        public int NrResources { get => _nrResources; set => _nrResources = value; }
    }
}
