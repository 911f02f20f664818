using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// A numbering range free in the series of both production orders (202) and manufacturing
        /// orders: it starts above every initial, next and last number of their series and spans a
        /// million numbers. One row: ProposedInitNum, ProposedLastNum.
        /// </summary>
        public CTRecordset GetProposedDocumentSeries(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT T0.\"Top\" + 1 AS \"ProposedInitNum\", T0.\"Top\" + 1000000 AS \"ProposedLastNum\" FROM " +
                "(SELECT COALESCE(MAX(GREATEST(COALESCE(\"InitialNum\", 0), COALESCE(\"NextNumber\", 0), COALESCE(\"LastNum\", 0))), 0) AS \"Top\" " +
                "FROM \"NNM1\" WHERE \"ObjectCode\" IN (@p0, @p1)) T0", "202", "DORBEFEN_ManufacOrd");
            return rs;
        }

        /// <summary>
        /// The period indicators of the company's posting periods (OFPR), the one of the period of
        /// today first. Column: Indicator.
        /// </summary>
        public CTRecordset GetPeriodIndicator(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT \"Indicator\" FROM \"OFPR\" WHERE \"Indicator\" IS NOT NULL " +
                "ORDER BY CASE WHEN CURRENT_DATE BETWEEN \"F_RefDate\" AND \"T_RefDate\" THEN 0 ELSE 1 END, \"AbsEntry\"");
            return rs;
        }
    }
}
