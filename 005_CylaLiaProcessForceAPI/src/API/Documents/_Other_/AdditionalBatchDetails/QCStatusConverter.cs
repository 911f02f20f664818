namespace CylaLia.ProcessForce.API.Documents._Other_.AdditionalBatchDetails
{
    /// <summary>
    /// A batch's QC status between a pick receipt's picked line (U_BnQCStatus, the one-letter code of
    /// 001's batch QC statuses) and the batch selector's QC status column, a combo box that keeps the
    /// code and shows its description.
    /// </summary>
    // A judgement: no file gives another form of the status in the selector; both ways the code stays.
    public static class QCStatusConverter
    {
        public static string Convert(string status)
        {
            return (status ?? string.Empty).Trim();
        }
    }
}
