namespace CylaLia.ProcessForce.Tools.Validators
{
    /// <summary>
    /// One row of the order recommendation grid (OrdRecDT): whether a document is to be created
    /// from it and of which type.
    /// </summary>
    internal class OrderData
    {
        public bool Create { get; set; }
        public OrderType OrderType { get; set; }
    }
}
