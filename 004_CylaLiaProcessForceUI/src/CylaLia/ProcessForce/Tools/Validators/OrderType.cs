/*
 * Order kinds with explicit values 0 to 4; PurchaseOrder is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.Validators
{
    public enum OrderType
    {
        PurchaseOrder = 0,
        ManufacturingOrder = 1,
        InventoryTransferRequest = 2,
        PurchaseRequest = 3,
        PurchaseQuotation = 4
    }
}
