namespace CylaLia.ProcessForce.UI.Forms.Custom.ActivityReport
{
    public partial class ActivityReportForm
    {
        /// <summary>
        /// The activities linked to a document (U_DocType: its object type, U_DocKey: its key): the
        /// activity, its business partner and contact person, what and when, and its combo-coded
        /// fields (action, duration type, recurrence, priority, closed); by activity number.
        /// </summary>
        private const string HANAQuery =
            "SELECT T0.\"ClgCode\", T0.\"CardCode\", T1.\"CardName\", T0.\"CntctCode\" AS \"CntctID\", T2.\"Name\", " +
            "T0.\"Action\", T0.\"Details\", T0.\"Recontact\", T0.\"BeginTime\", T0.\"endDate\", T0.\"ENDTime\", " +
            "T0.\"Duration\", T0.\"DurType\", T0.\"RecurPat\", T0.\"Priority\", T0.\"Closed\" " +
            "FROM \"OCLG\" T0 LEFT JOIN \"OCRD\" T1 ON T1.\"CardCode\" = T0.\"CardCode\" " +
            "LEFT JOIN \"OCPR\" T2 ON T2.\"CntctCode\" = T0.\"CntctCode\" " +
            "WHERE T0.\"U_DocType\" = @DocType AND T0.\"U_DocKey\" = @DocKey ORDER BY T0.\"ClgCode\"";

        /// <summary>The same for SQL Server (the quoted names read the same there).</summary>
        private const string SQLQuery = HANAQuery;
    }
}
