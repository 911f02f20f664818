// What the adjustment helpers of the manufacturing order's menu handler (.15) keep of a document line's serial and
// batch numbers (the DI API's fields of the same names), the inventory document kinds they read (a goods receipt
// or a goods issue) and how an item's stock is managed.
using System;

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
