using System;
using System.Reflection;

namespace CylaLia.ProcessForce.API.Resources.Technology
{
    /// <summary>
    /// The item mass replace screen's technology queries, written from their one caller
    /// (004 <c>BillOfMaterialsMassUpdater</c>), which passes the values as the parameters @p0, @p1.
    /// </summary>
    public static partial class QueryResourceManager
    {
        /// <summary>The default revision (U_Code) of the item @p0; no row when it has none.</summary>
        internal const string ItemMassReplaceDefaultRevision =
            "SELECT T1.\"U_Code\" FROM \"@DORBEFEN_OIDT\" T0 " +
            "INNER JOIN \"@DORBEFEN_IDT1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
            "WHERE T0.\"U_ItemCode\" = @p0 AND T1.\"U_Default\" = 'Y'";

        /// <summary>
        /// The bills of materials that use the item @p0 in revision @p1 on a line of @DORBEFEN_BOM1
        /// (the caller swaps in BOM3 for co-products, BOM4 for scraps): the bill's Code, item and
        /// revision, and the line's number, sequence, quantity, factor and result.
        /// </summary>
        internal const string ItemMassReplaceBomData =
            "SELECT T0.\"Code\", T0.\"U_ItemCode\", T0.\"U_Revision\", T1.\"U_LineNum\", T1.\"U_Sequence\", " +
            "T1.\"U_Quantity\", T1.\"U_Factor\", T1.\"U_Result\" " +
            "FROM \"@DORBEFEN_OBOM\" T0 INNER JOIN \"@DORBEFEN_BOM1\" T1 ON T1.\"Code\" = T0.\"Code\" " +
            "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_Revision\" = @p1 " +
            "ORDER BY T0.\"Code\", T1.\"U_LineNum\"";
    }
}

namespace CylaLia.ProcessForce.API.Resources.Technology
{
    /// <summary>
    /// The technology queries kept as named texts: GetResurce(name) gives the text of the member of
    /// that name (as the pick and pack resources are read through nameof their members).
    /// </summary>
    public static partial class QueryResourceManager
    {
        public static string GetResurce(string name)
        {
            var field = typeof(QueryResourceManager).GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);
            if (field == null)
                throw new ArgumentException("No query named " + name, nameof(name));
            return (string)field.GetValue(null);
        }

        /// <summary>
        /// The time bookings of one manufacturing order (@docEntry): the lines of the operation time
        /// recordings based on it and of the time recording adjustments made for it, each with its
        /// document's object code, key, number, date and status, and the line's operation,
        /// resource, time type, start, end and working hours; by document date and number.
        /// </summary>
        internal const string ManufacturingTimeBookingReportQuery =
            "SELECT * FROM (" +
            "SELECT N'DORBEFEN_OperTimeRec' AS \"Object\", T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_DocDate\", T0.\"U_Closed\", " +
            "T1.\"U_OprCode\", T1.\"U_RscCode\", T1.\"U_TimeType\", T1.\"U_StartDate\", T1.\"U_EndDate\", T1.\"U_WorkingHours\" " +
            "FROM \"@DORBEFEN_OOTR\" T0 INNER JOIN \"@DORBEFEN_OTR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
            "WHERE T1.\"U_BaseEntry\" = @docEntry " +
            "UNION ALL " +
            "SELECT N'DORBEFEN_OperTRecAdj', T0.\"DocEntry\", T0.\"DocNum\", T0.\"U_DocDate\", T0.\"U_Closed\", " +
            "T1.\"U_OprCode\", T1.\"U_RscCode\", T1.\"U_TimeType\", T1.\"U_StartDate\", T1.\"U_EndDate\", T1.\"U_WorkingHours\" " +
            "FROM \"@DORBEFEN_OATR\" T0 INNER JOIN \"@DORBEFEN_ATR1\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" " +
            "WHERE T1.\"U_MORDocEntry\" = @docEntry" +
            ") R ORDER BY R.\"U_DocDate\", R.\"DocNum\"";
    }
}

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
