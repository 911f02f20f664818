namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.Forecasts
{
    /// <summary>
    /// The forecast screen's selector queries (its resource of SQL texts, which no file holds): an
    /// item's revisions valid on a date (parameters @ItemCode and @Date, the date as yyyy-MM-dd), and the company's branches. The selectors hand back the columns by name
    /// (RevisionCode, RevisionName; BranchId), in the order of their captions.
    /// </summary>
    internal static class Queries
    {
        internal const string GetRevisionCodes =
            "SELECT T1.\"U_Code\" AS \"RevisionCode\", T1.\"U_Description\" AS \"RevisionName\", T1.\"U_Status\" AS \"Status\", " +
            "T1.\"U_ValidFrom\" AS \"ValidFrom\", T1.\"U_ValidTo\" AS \"ValidTo\" " +
            "FROM \"@DORBEFEN_OIDT\" T0 INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
            "WHERE T0.\"U_ItemCode\" = @ItemCode " +
            "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= @Date) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= @Date) " +
            "ORDER BY T1.\"LineId\"";

        internal const string GetBranches =
            "SELECT T0.\"BPLId\" AS \"BranchId\", T0.\"BPLName\" AS \"BranchName\", T0.\"DflWhs\" AS \"DefaultWarehouse\", T0.\"MainBPL\" AS \"IsMainBranch\" " +
            "FROM \"OBPL\" T0 WHERE T0.\"Disabled\" = 'N' ORDER BY T0.\"BPLId\"";
    }
}
