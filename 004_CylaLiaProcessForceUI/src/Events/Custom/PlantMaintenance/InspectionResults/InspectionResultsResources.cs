// The inspection results' queries, which no file of the first commit holds: written from what
// InspectionResultsTools reads (the columns of the data table it fills, the count) over the tables
// 001 declares. The maintainable item's code is the parameter @MiCode; the text ends in
// its WHERE clause, which the caller extends with its "and ..." filters on MTR2 (the maintenance
// order's checklist lines), MIT6 (the item's aspect points) and OIRD (the inspection readings).
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionResults
{
    internal static class InspectionResultsResources
    {
        private const string From =
            " FROM \"@DORBEFEN_MTR2\" MTR2" +
            " INNER JOIN \"@DORBEFEN_OMTR\" OMTR ON OMTR.\"DocEntry\" = MTR2.\"DocEntry\"" +
            " INNER JOIN \"@DORBEFEN_OIRD\" OIRD ON OIRD.\"U_MaintenanceOrder\" = TO_NVARCHAR(OMTR.\"DocEntry\")" +
            " AND OIRD.\"U_MaintenanceOrderCheckpointLineNum\" = MTR2.\"U_LineNum\"" +
            " LEFT JOIN \"@DORBEFEN_MIT6\" MIT6 ON MIT6.\"Code\" = MTR2.\"U_MICode\" AND MIT6.\"U_AspectPointId\" = MTR2.\"U_AspectPointId\"" +
            " WHERE MTR2.\"U_MICode\" = @MiCode";

        /// <summary>The checklist lines of the item that have an inspection reading, one row each.</summary>
        internal static string GetInspectionResultsData =>
            "SELECT OIRD.\"U_Date\" AS \"Date\", OIRD.\"U_Time\" AS \"Time\", MTR2.\"U_LineNum\" AS \"CheckpointLineNum\"," +
            " MTR2.\"U_CheckCode\" AS \"CheckPointCode\", MTR2.\"U_Type\" AS \"CheckPointType\", MTR2.\"U_CheckScope\" AS \"CheckScope\"," +
            " MTR2.\"U_AspectPointId\" AS \"AspectPoint\", MTR2.\"U_AspectPointDescription\" AS \"AspectPointDecription\"," +
            " MIT6.\"U_Aspect\" AS \"Aspect\", MIT6.\"U_AspectDescription\" AS \"AspectDecription\"," +
            " MIT6.\"U_PointId\" AS \"Point\", MIT6.\"U_PointDescription\" AS \"PointDecription\"," +
            " MIT6.\"U_PointType\" AS \"PointType\", MIT6.\"U_PointTypeDescription\" AS \"PointTypeDecription\"," +
            " MTR2.\"U_ConfidenceRating\" AS \"ConfidenceRating\", MIT6.\"U_NominalValue\" AS \"NominalValue\"," +
            " MTR2.\"U_InspectionValue\" AS \"Value\", OIRD.\"U_UoM\" AS \"UoM\", MTR2.\"U_Findings\" AS \"Finding\"," +
            " TO_NVARCHAR(OMTR.\"DocEntry\") AS \"MoDocEntry\", OMTR.\"DocNum\" AS \"MoDocNum\", OIRD.\"DocNum\" AS \"InspectionDocument\"," +
            " OIRD.\"U_MESIPCode\" AS \"MESIPCode\", MTR2.\"U_InspStatus\" AS \"Status\", COALESCE(MTR2.\"U_Completed\", N'N') AS \"Completed\"" +
            From;

        /// <summary>The number of those lines (Count).</summary>
        internal static string GetInspectionResultsCount =>
            "SELECT COUNT(1) AS \"Count\"" + From;
    }
}
