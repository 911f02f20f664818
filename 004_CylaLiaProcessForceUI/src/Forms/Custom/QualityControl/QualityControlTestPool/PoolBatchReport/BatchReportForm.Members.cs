namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityControlTestPool.PoolBatchReport
{
    partial class BatchReportForm
    {
        /// <summary>The number of the QC test pool whose batches the report shows; set before the form loads.</summary>
        internal static int QcPoolNo;

        // The QC tests of the pool (@QcPoolNo) with each batch they test: the test (DocEntry,
        // DocNum), its item and revision, the batch and its QC and batch status from the batch's
        // additional details, by test and batch line.
        private const string Query =
            "SELECT T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_ItemCode\" AS \"ItemCode\", T0.\"U_RevCode\" AS \"RevCode\", " +
            "T1.\"U_Batch\" AS \"BatchCode\", T2.\"U_QCStatus\" AS \"QCStatus\", T2.\"U_Status\" AS \"BStatus\" " +
            "FROM \"@DORBEFEN_OQCT\" T0 INNER JOIN \"@DORBEFEN_QCT2\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
            "LEFT JOIN \"@DORBEFEN_OABT\" T2 ON T2.\"U_ItemCode\" = T0.\"U_ItemCode\" AND T2.\"U_DistNumber\" = T1.\"U_Batch\" " +
            "WHERE T0.\"U_QcPoolNo\" = @QcPoolNo ORDER BY T0.\"DocEntry\", T1.\"LineId\"";
    }
}
