using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class TechnologyQueries
        {
            /// <summary>
            /// The time booked on the manufacturing orders' resource lines by the operation time
            /// recordings (DORBEFEN_OTR1), per order, line, resource and time type: the seconds
            /// (first column), DocEntry, U_LineNum, U_RscCode, U_TimeType.
            /// </summary>
            public static CTRecordset GetWholeCompleatedTime(string token, IEnumerable<int> docentrys)
            {
                var rs = new CTRecordset(token);
                List<int> entries = docentrys.Distinct().ToList();
                if (entries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", entries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT CAST(SUM(COALESCE(T0.\"U_WorkingHours\", 0)) AS FLOAT) AS \"Seconds\", T0.\"U_BaseEntry\" AS \"DocEntry\", " +
                    "T0.\"U_BaseLineNum\" AS \"U_LineNum\", T0.\"U_RscCode\", T0.\"U_TimeType\" FROM \"@DORBEFEN_OTR1\" T0 " +
                    "WHERE T0.\"U_BaseEntry\" IN (" + parameters + ") " +
                    "GROUP BY T0.\"U_BaseEntry\", T0.\"U_BaseLineNum\", T0.\"U_RscCode\", T0.\"U_TimeType\"",
                    entries.Cast<object>().ToArray());
                return rs;
            }
        }
    }
}
