namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        /// <summary>The document entry the order's last successful Add gave it; null before one.</summary>
        int? GetLastObjectCode();
    }

    public partial class ManufacturingOrder
    {
        private int? lastObjectCode;

        /// <summary>What the order was made from (the MRP opener's recommendation rows, which the scheduling board's Add marks created).</summary>
        public object StickedObject { get; set; }

        public int? GetLastObjectCode()
        {
            return lastObjectCode;
        }

        public override int Add()
        {
            int result = base.Add();
            if (result == 0)
                lastObjectCode = DocEntry;
            return result;
        }
    }
}
