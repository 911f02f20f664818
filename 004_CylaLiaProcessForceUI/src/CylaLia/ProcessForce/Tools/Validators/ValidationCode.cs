/*
 * Result codes for order creation. Successes run from 1 to 5, one per order kind, and failures are
 * negative, grouped by thousands with neighbouring codes for specific causes, so any value above 0
 * is a success. The four aliases reuse earlier values, so ToString on 3 may print either
 * InventoryTransferAddingSuccess or InventoryTransferRequestValid.
 */
namespace CylaLia.ProcessForce.Tools.Validators
{
    public enum ValidationCode : int
    {
        /// <summary>
        /// -3000 sits in the same thousands band as VendorCodeNotDefined at -3321, so grouping
        /// codes by thousands mixes coproduct errors with vendor errors.
        /// </summary>
        CoproductProductionOrderAddingError = -3000,
        OrderIsNotCheckedForCreation = -100,
        AlreadyStartedTransactionError = -200,
        InvalidOrderTypeError = -300,
        ManufacturingOrderAddingSuccess = 1,
        ManufacturingOrderAddingError = -1000,
        InvalidBillOfMaterialsError = -1001,
        PurchaseOrderAddingSuccess = 2,
        PurchaseOrderAddingError = -2000,
        VendorCodeNotDefined = -3321,
        InventoryTransferAddingError = -5000,
        SourceWarehouseNotDefined = -5001,
        DestinationWarehouseNotDefined = -5002,
        InventoryTransferAddingSuccess = 3,
        PurchaseRequestAddingSuccess = 4,
        PurchaseRequestAddingError = -6000,
        PurchaseQuotationAddingSuccess = 5,
        PurchaseQuotationAddingError = -7000,
        // The names another version of the validator gives the inventory transfer request and
        // purchase request results.
        InventoryTransferRequestValid = InventoryTransferAddingSuccess,
        InventoryTransferRequestValidationErrorCode = InventoryTransferAddingError,
        PurchaseRequestValid = PurchaseRequestAddingSuccess,
        PurchaseRequestValidationErrorCode = PurchaseRequestAddingError
    }
}
