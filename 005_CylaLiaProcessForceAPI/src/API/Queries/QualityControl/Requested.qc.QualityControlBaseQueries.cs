using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries.QualityControl
{
    public partial class QualityControlBaseQueries
    {
        /// <summary>The DocEntry of the newest NCMR transaction (0 when there is none).</summary>
        public int GetLastNcmrTransactionDocEntry(string token)
        {
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT IFNULL(MAX(\"DocEntry\"), 0) AS \"DocEntry\" FROM \"@DORBEFEN_ONTR\"");
                return System.Convert.ToInt32(rs.Fields.Item("DocEntry").Value);
            }
        }
    }
}
