namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A manufacturing order is what the materials shortage screen reads its item lines from.</summary>
    public partial interface IManufacturingOrder : IManufacturingOrderService
    {
    }

    public partial interface IManufacturingOrderItems
    {
        /// <summary>The quantity of the line booked as residual (U_ResidualQty of DORBEFEN_MOR3).</summary>
        double U_ResidualQty { get; set; }
    }

    public partial class ManufacturingOrderItems
    {
        public double U_ResidualQty { get { return Get<double>(); } set { Set(value); } }
    }
}
