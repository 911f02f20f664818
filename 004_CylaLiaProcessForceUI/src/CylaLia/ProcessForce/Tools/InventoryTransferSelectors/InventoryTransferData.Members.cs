using QualityControlTools = CylaLia.ProcessForce.API.Documents.QualityControl.QualityControlTools;

namespace CylaLia.ProcessForce.Tools.InventoryTransferSelectors
{
    internal partial class InventoryTransferData
    {
        /// <summary>How the tested item's stock is managed (batches or serial numbers).</summary>
        public QualityControlTools.ManageType ManageType { get; set; }

        /// <summary>Whether the whole tested quantity moves or a part of it.</summary>
        public QualityControlTools.TransferType TransferType { get; set; }

        /// <summary>Whether the stock is sent to the inspection warehouse or received back from it.</summary>
        public QualityControlTools.TransferDirection TransferDirection { get; set; }

        /// <summary>The document the transfer makes: an inventory transfer request (production) or a stock transfer.</summary>
        public QualityControlTools.DocumentType DocumentType { get; set; }
    }
}
