/*
 * Plain data holders for batch traceability, with no logic beyond constructors. TemporaryBatchData
 * holds one batch's descriptive fields as strings. BatchTraceData pairs a source item, batch,
 * quantity, unit and type with a target. BatchTraceEdge and BatchTraceNode carry only item code,
 * batch id and quantity, for a link and for a single point.
 */
namespace CylaLia.ProcessForce.Tools.BatchTraceability
{
    class TemporaryBatchData
    {
        public string ItemCode { get; set; }
        public string SystemNo { get; set; }
        public string DistNumber { get; set; }
        public string MnfDate { get; set; }
        public string ExpDate { get; set; }
        public string Status { get; set; }
        public string SupBatchNumber { get; set; }

        /// <summary>
        /// Every string starts as empty rather than null, so callers can read or concatenate fields
        /// that were never set.
        /// </summary>
        public TemporaryBatchData()
        {
            ItemCode = "";
            SystemNo = "";
            DistNumber = "";
            MnfDate = "";
            ExpDate = "";
            Status = "";
            SupBatchNumber = "";
        }
    }
    class BatchTraceData
    {
        public string FromItemCode { get; set; }
        public int FromBatchId { get; set; }
        public double FromQuantity { get; set; }
        public string FromUnitOfMeasure { get; set; }
        public string FromType { get; set; }



        public string ToItemCode { get; set; }
        public int ToBatchId { get; set; }
        public double ToQuantity { get; set; }
        public string ToUnitOfMeasure { get; set; }
        public string ToType { get; set; }

        /// <summary>
        /// Leaves strings null and numbers zero, unlike TemporaryBatchData.
        /// </summary>
        public BatchTraceData()
        { }

    }

    class BatchTraceEdge
    {
        public string FromItemCode { get; set; }
        public int FromBatchId { get; set; }
        public double FromQuantity { get; set; }
        public string ToItemCode { get; set; }
        public int ToBatchId { get; set; }
        public double ToQuantity { get; set; }

        public BatchTraceEdge()
        { }

    }

    class BatchTraceNode
    {
        public string ItemCode { get; set; }
        public int BatchId { get; set; }
        public double Quantity { get; set; }

        public BatchTraceNode()
        { }

    }
}
