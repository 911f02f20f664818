using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.SystemQueries
{
    public partial class BaseSystemQueries
    {
        /// <summary>
        /// One row, one column (Count, int): the manufacturing orders in production (released or
        /// started), which may already hold resource postings; while there are any, the option to
        /// post resource confirmations may not be changed.
        /// </summary>
        public CTRecordset EnablePostResourceConfirmation(string token)
        {
            CTRecordset rs = QueryManager.CreateRecordset(token);
            rs.DoQuery("SELECT CAST(COUNT(*) AS INT) AS \"Count\" FROM \"@DORBEFEN_OMOR\" WHERE \"U_Status\" IN (@p0, @p1)", "RL", "ST");
            return rs;
        }
    }
}
