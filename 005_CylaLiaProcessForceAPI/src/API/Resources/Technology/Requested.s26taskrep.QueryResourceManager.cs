namespace CylaLia.ProcessForce.API.Resources.Technology
{
    public static partial class QueryResourceManager
    {
        /// <summary>
        /// The tasks of one manufacturing order (@docEntry), its operation resource lines
        /// (DORBEFEN_MOR16) by line: operation, resource, the order's item, planned run start date
        /// and time (a number), and the task's progress: Stats C when a time recording line of it
        /// (DORBEFEN_OTR1, U_BaseLineNum) closed the task, S when time was recorded on it, else N;
        /// Assigned Y while a shop floor entry (DORBEFEN_OTRT, U_RscLine) is on it, else N;
        /// DownStatus the status of its latest down time report (DORBEFEN_ODTM, U_RscLine), empty
        /// when none.
        /// </summary>
        internal const string ManufacturingActualTasksQuery =
            "SELECT T1.\"U_OprCode\", T1.\"U_RscCode\", T0.\"U_ItemCode\", T1.\"U_RunStartDate\", T1.\"U_RunStartTime\", " +
            "CASE WHEN EXISTS (SELECT 1 FROM \"@DORBEFEN_OTR1\" R WHERE R.\"U_BaseEntry\" = T1.\"DocEntry\" AND R.\"U_BaseLineNum\" = T1.\"U_LineNum\" AND R.\"U_CloseTask\" = 'Y') THEN 'C' " +
            "WHEN EXISTS (SELECT 1 FROM \"@DORBEFEN_OTR1\" R WHERE R.\"U_BaseEntry\" = T1.\"DocEntry\" AND R.\"U_BaseLineNum\" = T1.\"U_LineNum\") THEN 'S' ELSE 'N' END AS \"Stats\", " +
            "CASE WHEN EXISTS (SELECT 1 FROM \"@DORBEFEN_OTRT\" E WHERE E.\"U_BaseEntry\" = T1.\"DocEntry\" AND E.\"U_RscLine\" = T1.\"U_LineNum\") THEN 'Y' ELSE 'N' END AS \"Assigned\", " +
            "COALESCE((SELECT D.\"U_Status\" FROM \"@DORBEFEN_ODTM\" D WHERE D.\"DocEntry\" = (SELECT MAX(D2.\"DocEntry\") FROM \"@DORBEFEN_ODTM\" D2 " +
            "WHERE D2.\"U_MorDE\" = T1.\"DocEntry\" AND D2.\"U_RscLine\" = T1.\"U_LineNum\")), '') AS \"DownStatus\" " +
            "FROM \"@DORBEFEN_OMOR\" T0 INNER JOIN \"@DORBEFEN_MOR16\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
            "WHERE T0.\"DocEntry\" = @docEntry ORDER BY T1.\"U_LineNum\"";
    }
}
