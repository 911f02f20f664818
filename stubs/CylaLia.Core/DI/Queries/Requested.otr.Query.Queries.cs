// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the
// time recording screen's duplicate: the copy takes the next number of the source's series, a result
// of zero or less keeps the number it has).
using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.DI.Queries
{
    public static partial class Query
    {
        public static partial class Queries
        {
            /// <summary>The next number of the object type's series (NNM1.NextNumber); 0 when there is no such series.</summary>
            public static int GetDefaultSeriesNextNumber(string token, int series, string objectCode)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT \"NextNumber\" FROM \"NNM1\" WHERE \"Series\" = @p0 AND \"ObjectCode\" = @p1", series, objectCode);
                    return rs.RecordCount == 0 ? 0 : Convert.ToInt32(rs.Fields.Item("NextNumber").Value ?? 0);
                }
            }
        }
    }
}
