/*
 * A plain data carrier for one linked-document row of a manufacturing order: public
 * auto-properties with no logic, each starting at its default (0, 0.0 or null) until it is set.
 */
namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers
{
    /// <summary>
    /// One row of an order's linked documents (the U_ fields of its documents child line).
    /// </summary>
    public class DocumentsRecord
    {
        public int DocEntry { get; set; }
        public int LineNum { get; set; }
        public int OperationEntry { get; set; }
        public int OperationDocNum { get; set; }
        public int DocSeries { get; set; }
        /// <summary>
        /// Operation, base operation, adjustment and pick each come as a triple of entry, type and
        /// line; entries and lines are ints, and types are strings.
        /// </summary>
        public string OperationType { get; set; }
        public int OperationLine { get; set; }
        public int BaseOperationEntry { get; set; }
        public string BaseOperationType { get; set; }
        public int BaseOperationLine { get; set; }
        public string ItemCode { get; set; }
        public string ItemType { get; set; }
        public int ItemLine { get; set; }
        public double Quantity { get; set; }
        public string WarehouseCode { get; set; }
        public int AdjustOperationEntry { get; set; }
        public string AdjustOperationType { get; set; }
        public int AdjustOperationLine { get; set; }
        public int PickEntry { get; set; }
        public string PickType { get; set; }
        public int PickLine { get; set; }
        public int TimeEntry { get; set; }
        public int SetlTransId { get; set; }
        /// <summary>
        /// The settlement and reversal transaction ids are ints, so an unset one reads as 0.
        /// </summary>
        public int RevTransId { get; set; }
        public double ResidualQty { get; set; }
    }
}
