// The fields the manufacturing order's menu handler pieces (.OnMenuClickBefore, .AdjustmentDocuments, .AdjustmentHelpers) share: the order an entry was clicked
// on, its linked document lines and what an adjustment of one of them reads.

using System.Collections.Generic;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler
    {
        /// <summary>The order the last production or adjustment entry was clicked on.</summary>
        private IManufacturingOrder manufacturingOrderUdo;
        /// <summary>The order's linked document lines, read when an adjustment is asked for.</summary>
        private List<DocumentsRecord> linkedDocuments;
        /// <summary>Whether the document line to adjust was backflushed.</summary>
        private bool backflush;
        /// <summary>The document lines still to adjust, their serial and batch numbers, and the company's unique serial setting.</summary>
        private List<DocumentsRecord> documentsToAdjust;
        private List<SerialNumber> serialNumbers;
        private List<BatchNumber> batchNumbers;
        private SAPbobsCOM.BoUniqueSerialNumber uniqueSerialNo;
    }
}

// What the adjustment helpers of the manufacturing order's menu handler (.BatchesAndSerials) keep of a document line's serial and
// batch numbers (the DI API's fields of the same names), the inventory document kinds they read (a goods receipt
// or a goods issue) and how an item's stock is managed.
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    partial class ManufacturingOrderContextMenuEventHandler
    {
        private enum DocumentType
        {
            InventoryGenEntry,
            InventoryGenExit,
        }

        private enum ManageType
        {
            None,
            ByBatch,
            BySerial,
        }

        internal sealed partial class SerialNumber
        {
            public int BaseLineNumber { get; set; }
            public string BatchID { get; set; }
            public DateTime ExpiryDate { get; set; }
            public string InternalSerialNumber { get; set; }
            public string Location { get; set; }
            public DateTime ManufacturingDate { get; set; }
            public string ManufacturerSerialNumber { get; set; }
            public string Notes { get; set; }
            public DateTime ReceptionDate { get; set; }
            public int SystemSerialNumber { get; set; }
            public DateTime WarrantyEnd { get; set; }
            public DateTime WarrantyStart { get; set; }
        }

        internal sealed partial class BatchNumber
        {
            public DateTime AddmisionDate { get; set; }
            public int BaseLineNumber { get; set; }
            public string BatchNum { get; set; }
            public DateTime ExpiryDate { get; set; }
            public string InternalSerialNumber { get; set; }
            public string Location { get; set; }
            public string ManufacturerSerialNumber { get; set; }
            public DateTime ManufacturingDate { get; set; }
            public string Notes { get; set; }
            public double Quantity { get; set; }
            /// <summary>The quantity drawn from the batch for one document line (GetBatchNumbersForItem).</summary>
            public double _quantity;
        }
    }
}
