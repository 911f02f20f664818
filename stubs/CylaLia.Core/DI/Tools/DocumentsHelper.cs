// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// numbering series of a document type (the client's ONNM/NNM1 tables).
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class DocumentsHelper
    {
        /// <summary>
        /// The default series of the object type (the object's default in ONNM, else its first unlocked
        /// series); nextNumber gets that series' next number. 0 and 0 when the object has no series.
        /// </summary>
        public static int GetDefaultSeriesForDocument(global::SAPbobsCOM.Company company, string objectCode, ref int nextNumber)
        {
            nextNumber = 0;
            using (var rs = new CTRecordset())
            {
                rs.DoQuery("SELECT n1.\"Series\", n1.\"NextNumber\" FROM \"NNM1\" n1 LEFT JOIN \"ONNM\" n0 ON n0.\"ObjectCode\" = n1.\"ObjectCode\" " +
                    "WHERE n1.\"ObjectCode\" = @p0 AND n1.\"Locked\" <> 'Y' " +
                    "ORDER BY CASE WHEN n1.\"Series\" = n0.\"DfltSeries\" THEN 0 ELSE 1 END, n1.\"Series\"", objectCode);
                if (rs.RecordCount == 0)
                    return 0;
                nextNumber = Convert.ToInt32(rs.Fields.Item("NextNumber").Value ?? 0);
                return Convert.ToInt32(rs.Fields.Item("Series").Value);
            }
        }
    }
}
