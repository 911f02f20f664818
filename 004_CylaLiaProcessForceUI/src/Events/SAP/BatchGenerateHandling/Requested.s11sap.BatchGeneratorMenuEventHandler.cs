using CylaLia.ProcessForce.UI.Forms.Global.SapBoDocument;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler
    {
        /// <summary>
        /// The client's menu entry that opens the batch/serial numbers window of a receipt document
        /// (the issue one, 5946, the handler names by its number).
        /// </summary>
        private const string SAPOpenBatchMenuItem = SapBoDocumentForm.ContextMenu.ReceiptBatchSerialNo;
    }
}
