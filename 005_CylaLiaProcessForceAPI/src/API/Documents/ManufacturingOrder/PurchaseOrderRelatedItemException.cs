using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>A manufacturing order line cannot be changed: a purchase order depends on it.</summary>
    public class PurchaseOrderRelatedItemException : UDOException
    {
        public PurchaseOrderRelatedItemException(string message) : base(message)
        {
        }
    }
}
