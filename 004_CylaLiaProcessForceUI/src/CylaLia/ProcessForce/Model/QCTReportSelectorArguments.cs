namespace CylaLia.ProcessForce.Model
{
    /// <summary>
    /// The filters of the QC test report's selection screen (DORBEFEN_QCTREP), as its handler
    /// collects them from the form and passes them to the report's selector query: ranges as
    /// From/To strings (empty when not filled), lists joined with carriage returns.
    /// </summary>
    internal class QCTReportSelectorArguments
    {
        public string FromItemCode { get; set; }
        public string ToItemCode { get; set; }
        public string Warehouses { get; set; }
        public string ItemProperties { get; set; }
        public string TestProperties { get; set; }
        public string BatchFrom { get; set; }
        public string BatchTo { get; set; }
        public string CreatedDateFrom { get; set; }
        public string CreatedDateTo { get; set; }
        public string StartedDateFrom { get; set; }
        public string StartedDateTo { get; set; }
        public string OnHoldDateFrom { get; set; }
        public string OnHoldDateTo { get; set; }
        public string WaitingNCMRDateFrom { get; set; }
        public string WaitingNCMRDateTo { get; set; }
        public string ClosedDateFrom { get; set; }
        public string ClosedDateTo { get; set; }
        public string PassFailDateFrom { get; set; }
        public string PassFailDateTo { get; set; }
        public string LotNumberFrom { get; set; }
        public string LotNumberTo { get; set; }
        public string MfrNumberFrom { get; set; }
        public string MfrNumberTo { get; set; }
        public string SnNumberFrom { get; set; }
        public string SnNumberTo { get; set; }
        public string Statuses { get; set; }
        public string TestStatuses { get; set; }
    }
}
