using System;
using System.Reflection;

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
