// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the pick
// documents' data window, whose series follow its posting date): the default series of a document type
// for a date, the series whose period indicator (NNM1.Indicator) is that of the posting period (OFPR)
// holding the date; without a date, or when no period holds it, the default series as without a date.
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Tools
{
    public static partial class DocumentsHelper
    {
        public static int GetDefaultSeriesForDocument(global::SAPbobsCOM.Company company, string objectCode, ref int nextNumber, DateTime? date)
        {
            if (date.HasValue)
            {
                using (var rs = new CTRecordset())
                {
                    rs.DoQuery("SELECT n1.\"Series\", n1.\"NextNumber\" FROM \"NNM1\" n1 LEFT JOIN \"ONNM\" n0 ON n0.\"ObjectCode\" = n1.\"ObjectCode\" " +
                        "JOIN \"OFPR\" p ON p.\"Indicator\" = n1.\"Indicator\" AND p.\"F_RefDate\" <= @p1 AND p.\"T_RefDate\" >= @p1 " +
                        "WHERE n1.\"ObjectCode\" = @p0 AND n1.\"Locked\" <> 'Y' " +
                        "ORDER BY CASE WHEN n1.\"Series\" = n0.\"DfltSeries\" THEN 0 ELSE 1 END, n1.\"Series\"", objectCode, date.Value.Date);
                    if (rs.RecordCount > 0)
                    {
                        nextNumber = Convert.ToInt32(rs.Fields.Item("NextNumber").Value ?? 0);
                        return Convert.ToInt32(rs.Fields.Item("Series").Value);
                    }
                }
            }
            return GetDefaultSeriesForDocument(company, objectCode, ref nextNumber);
        }
    }
}
