using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A manufacturing order seen through its item lines (the materials shortage screen reads them).</summary>
    public partial interface IManufacturingOrderService
    {
        IManufacturingOrderItems Items { get; }
    }
}
