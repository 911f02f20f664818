namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.MaterialReport
{
    // Written from its callers: the QC test's right-click entry (the menu's "transaction report") sets the
    // test, the screen reads the rows of its grid (the client's document by ObjType and DocEntry, the item
    // and revision its links open). A judgement: the report lists the documents that moved the test's
    // batches (the inventory transaction log), with the batch's revision (its additional batch details).
    partial class MaterialReportForm
    {
        internal static int DocEntry;

        private const string query = "SELECT DISTINCT T4.\"DocEntry\", T4.\"DocNum\", T4.\"DocType\" AS \"ObjType\", T4.\"ItemCode\", T5.\"U_Revision\" "
            + "FROM \"@DORBEFEN_OQCT\" T0 INNER JOIN \"@DORBEFEN_QCT2\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" "
            + "INNER JOIN \"OBTN\" T2 ON T2.\"ItemCode\" = T0.\"U_ItemCode\" AND T2.\"DistNumber\" = T1.\"U_Batch\" "
            + "INNER JOIN \"ITL1\" T3 ON T3.\"ItemCode\" = T2.\"ItemCode\" AND T3.\"SysNumber\" = T2.\"SysNumber\" "
            + "INNER JOIN \"OITL\" T4 ON T4.\"LogEntry\" = T3.\"LogEntry\" "
            + "LEFT JOIN \"@DORBEFEN_OABT\" T5 ON T5.\"U_ItemCode\" = T2.\"ItemCode\" AND T5.\"U_SysNumber\" = T2.\"SysNumber\" "
            + "WHERE T0.\"DocEntry\" = @DocEntry ORDER BY 3, 1";
    }
}
