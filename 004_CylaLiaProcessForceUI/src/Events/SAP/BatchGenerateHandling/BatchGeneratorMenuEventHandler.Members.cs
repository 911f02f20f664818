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

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler
    {
        /// <summary>One batch or serial managed line of a document, as ObtainBatchInformations reads it from the matrix.</summary>
        internal partial class BatchGenerateItem
        {
            public int DocLine { get; set; }
            public string ItemCode { get; set; }
            public string Classification { get; set; }
            public double Quantity { get; set; }
            public string Revision { get; set; }
            public string RevisionDscRiption { get; set; }
            public string MorNumber { get; set; }
            public string PickNumer { get; set; }
        }
    }
}
