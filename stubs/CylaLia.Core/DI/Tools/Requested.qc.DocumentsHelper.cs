// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// default series of a document type for a branch (NNM1.BPLId; a branch of 0 or less: any series).
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class DocumentsHelper
    {
        public static int GetDefaultSeriesForDocument(string token, string objectCode, int branchCode, ref int nextNumber)
        {
            nextNumber = 0;
            using (var rs = new CTRecordset(token))
            {
                rs.DoQuery("SELECT n1.\"Series\", n1.\"NextNumber\" FROM \"NNM1\" n1 LEFT JOIN \"ONNM\" n0 ON n0.\"ObjectCode\" = n1.\"ObjectCode\" " +
                    "WHERE n1.\"ObjectCode\" = @p0 AND n1.\"Locked\" <> 'Y' AND (@p1 <= 0 OR IFNULL(n1.\"BPLId\", @p1) = @p1) " +
                    "ORDER BY CASE WHEN n1.\"Series\" = n0.\"DfltSeries\" THEN 0 ELSE 1 END, n1.\"Series\"", objectCode, branchCode);
                if (rs.RecordCount == 0)
                    return 0;
                nextNumber = Convert.ToInt32(rs.Fields.Item("NextNumber").Value ?? 0);
                return Convert.ToInt32(rs.Fields.Item("Series").Value);
            }
        }
    }
}
