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

        /// <summary>
        /// The code (NcmrInspectorTableCode) of the NCMR inspector record (DORBEFEN_OINN) of the
        /// NCMR transaction's creator; no row when it has none.
        /// </summary>
        public CTRecordset GetNcmrTransactionInspectorTableCode(string token, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT I.\"Code\" AS \"NcmrInspectorTableCode\" FROM \"@DORBEFEN_ONTR\" N " +
                "INNER JOIN \"@DORBEFEN_OINN\" I ON I.\"U_InsCode\" = N.\"U_NcmrCrtCode\" WHERE N.\"DocEntry\" = @p0", docEntry);
            return rs;
        }

        /// <summary>
        /// The DocEntry (ComplaintDocEntry) of the complaint raised for the quality control test
        /// that the NCMR transaction comes from (the complaint's U_QcTest); no row when there is none.
        /// </summary>
        public CTRecordset GetQualityControlComplaintDocEntry(string token, int docEntry)
        {
            var rs = new CTRecordset(token);
            rs.DoQuery("SELECT C.\"DocEntry\" AS \"ComplaintDocEntry\" FROM \"@DORBEFEN_ONTR\" N " +
                "INNER JOIN \"@DORBEFEN_OCPL\" C ON C.\"U_QcTest\" = N.\"U_QcTestNo\" WHERE N.\"DocEntry\" = @p0 ORDER BY C.\"DocEntry\"", docEntry);
            return rs;
        }
    }
}
