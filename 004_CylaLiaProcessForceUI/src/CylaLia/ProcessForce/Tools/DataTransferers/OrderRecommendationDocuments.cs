/*
 * Target documents for order recommendations; Unknown is declared last, so an unset value reads
 * PurchaseRequest rather than Unknown.
 */
namespace CylaLia.ProcessForce.Tools.DataTransferers
{
    public enum OrderRecommendationDocuments
    {
        PurchaseRequest,
        PurchaseQuotation,
        PurchaseOrder,
        InventoryTransferRequest,
        ManufacturingOrder,
        Unknown
    }
}
