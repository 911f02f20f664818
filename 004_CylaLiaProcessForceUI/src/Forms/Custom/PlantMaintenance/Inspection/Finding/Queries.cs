namespace CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.Finding
{
    /// <summary>
    /// The findings screen's queries (no file of the repo holds their text): written from the
    /// columns their callers read, over the findings tables (header DORBEFEN_OIFN, classes lines
    /// DORBEFEN_IFN1) and the categories table (DORBEFEN_OCTG).
    /// </summary>
    internal static class Queries
    {
        /// <summary>
        /// Every finding with each of its class lines (one row per line; a finding without lines
        /// gives one row with empty class and category), ordered by finding and line.
        /// </summary>
        internal const string GetFindingsData =
            @"SELECT T0.""Code"", T0.""U_Description"", T0.""U_General"", IFNULL(T1.""U_ClassCode"", '') AS ""U_ClassCode"", IFNULL(T1.""U_CategoryCode"", '') AS ""U_CategoryCode""
FROM ""@DORBEFEN_OIFN"" T0 LEFT OUTER JOIN ""@DORBEFEN_IFN1"" T1 ON T1.""Code"" = T0.""Code""
ORDER BY T0.""Code"", T1.""LineId""";
    }

    internal static class InspectionFindingQueries
    {
        /// <summary>The codes of the categories assigned to no class.</summary>
        internal const string GetCategories =
            @"SELECT ""Code"" FROM ""@DORBEFEN_OCTG"" WHERE IFNULL(""U_ClassCode"", '') = ''";
    }
}
