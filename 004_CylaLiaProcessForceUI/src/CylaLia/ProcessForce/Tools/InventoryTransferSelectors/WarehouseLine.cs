/*
 * Describes one row of an inventory transfer, meaning one numbered sample or stock unit with its
 * batch, serial and lot identifiers. It also records the source and target warehouse codes and the
 * quantities involved. It only carries data and has no behaviour of its own.
 */
namespace CylaLia.ProcessForce.Tools.InventoryTransferSelectors
{
    internal class WarehouseLine
    {
        public bool IsSample { get; set; }
        public int SysNumber { get; set; }
        public string Batch { get; set; }
        public string ManufacturingSerialNumber { get; set; }
        public string SerialNumber { get; set; }
        public string LotNumber { get; set; }
        public string WhsCodeFrom { get; set; }
        public string WhsCodeTo { get; set; }
        public double TotalQuantity { get; set; }
        public double WarehouseFromQuantity { get; set; }
        public double AvailableQuantity { get; set; }
        public double TransferedQuantity { get; set; }
        public double QuantityToTransfer { get; set; }

        /// <summary>
        /// Leaves every flag and quantity at its default of false or 0 and every string null, for
        /// callers that fill properties one by one.
        /// </summary>
        public WarehouseLine()
        {
        }

        /// <summary>
        /// Only the source-warehouse quantity is required among the quantities. Total, transferred
        /// and to-transfer quantities default to 0, and AvailableQuantity is never set here, so it
        /// stays 0 until assigned.
        /// </summary>
        public WarehouseLine(bool isSample, int sysNumber, string batch, string manufacturingSerialNumber, string serialNumber, string lotNumber, string whsCodeFrom, string whsCodeTo,
                             double whsFromQuantity, double totalQuantity = 0,
                             double transferedQuantity = 0, double quantityToTransfer = 0)
        {
            IsSample = isSample;
            SysNumber = sysNumber;
            Batch = batch;
            ManufacturingSerialNumber = manufacturingSerialNumber;
            SerialNumber = serialNumber;
            LotNumber = lotNumber;
            WhsCodeFrom = whsCodeFrom;
            WhsCodeTo = whsCodeTo;
            WarehouseFromQuantity = whsFromQuantity;
            TotalQuantity = totalQuantity;
            TransferedQuantity = transferedQuantity;
            QuantityToTransfer = quantityToTransfer;
        }
    }
}
