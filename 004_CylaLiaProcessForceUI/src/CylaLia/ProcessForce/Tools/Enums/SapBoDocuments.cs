/*
 * Four document kinds with explicit values 0 to 3; GoodsReceiptPo is the zero default.
 */
namespace CylaLia.ProcessForce.Tools.Enums
{
    public enum SapBoDocuments
    {
        GoodsReceiptPo = 0,
        APInvoice = 1,
        GoodsIssue = 2,
        GoodsReceipt = 3,
    }
}
