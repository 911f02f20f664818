/*
 * Names the actions the API's factory can create. No member has an explicit value, so each one's
 * number is its position, starting at 0 for CreateAdjustment, and inserting a member renumbers
 * every member after it.
 */
namespace CylaLia.ProcessForce.API.Core
{
    /// <summary>
    /// The API's actions that the factory creates (UdoFactoryClass.CreateAction).
    /// </summary>
    public enum ActionType
    {
        CreateAdjustment,
        CreateAdjustments,
        CreateDeliveryFromPickOrder,
        CreateFromMOR,
        CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue,
        CreateGoodsIssueFromPickOrderBasedOnProductionIssue,
        CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt,
        CreatePickOrder,
        CreatePickOrderForMaintenanceIssue,
        CreatePickOrderForProductionIssue,
        CreatePickReceipt,
        CreatePickReceiptForProductionReceipt,
        CreateReceiptDocument,
        DORBEFEN_ACTION_PICKORDER_PM_ISSUE,
        DORBEFEN_ACTION_PICKORDER_PRODUCTION_ISSUE,
        DoAction,
        IssueOfMaintenance,
        PickOrderdReceiptForProdReceipt,
        /// <summary>
        /// The at- and pf-prefixed members repeat earlier names with a prefix, yet each is a
        /// separate value, so a switch over actions must list each spelling it accepts.
        /// </summary>
        atCreateDeliveryFromPickOrder,
        atCreateGoodReceiptFromPickReceiptBasedOnProductionReceipt,
        atCreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue,
        atCreateGoodsIssueFromPickOrderBasedOnProductionIssue,
        pfCreateAdjustment,
    }
}
