namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    public partial interface IManufacturingOrder
    {
        string U_ProdType { get; set; }

        void RecalcFormulasNew();
    }

    /// <summary>
    /// How the split screen divides an order (written from its callers): by the number of orders typed
    /// (the residue goes to the last order), or by the quantity per order typed (the residue becomes an order
    /// of its own).
    /// </summary>
    public enum SplitMode
    {
        Qty,
        NoOfMors
    }

    /// <summary>
    /// What the split screen keeps on a scheduled order (written from its callers): into how many orders
    /// it is split, the quantity of each and the residue, how, and whether the new orders take the parent
    /// order and sales order references.
    /// </summary>
    public partial class ManufacturingOrder
    {
        /// <summary>The production type's stored code (001's valid values: I in-house, E external).</summary>
        public string U_ProdType { get { return Get<string>(); } set { Set(value); } }

        public int SplitNrOfMors { get; set; }

        public double SplitMORQty { get; set; }

        public double SplitResidueQty { get; set; }

        public SplitMode SplitMode { get; set; }

        public bool UpdateParentReference { get; set; }

        public bool CloneSalesReference { get; set; }
    }
}
