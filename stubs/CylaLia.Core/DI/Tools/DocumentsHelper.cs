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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// default series of a document type for a branch (NNM1.BPLId; a branch of 0 or less: any series).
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the pick
// documents' data window, whose series follow its posting date): the default series of a document type
// for a date, the series whose period indicator (NNM1.Indicator) is that of the posting period (OFPR)
// holding the date; without a date, or when no period holds it, the default series as without a date.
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
