using System;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SchedulingQueries
        {
            /// <summary>
            /// The receive lead time ("hours:minutes", U_RLeadTime) of a delivery: the one of the business
            /// partner's address (ship-to or bill-to), else of the business partner, else of the warehouse,
            /// else the general one of the document settings (OADP); zero when none is set.
            /// </summary>
            public static TimeSpan GetValueOfReceiveLeadTime(string token, string address, string cardCode, string whsCode, bool shipTo, DateTime date)
            {
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery(
                        "SELECT (SELECT T1.\"U_RLeadTime\" FROM \"CRD1\" T1 WHERE T1.\"CardCode\" = @p0 AND T1.\"Address\" = @p1 AND T1.\"AdresType\" = @p2) AS \"Address\", " +
                        "(SELECT T0.\"U_RLeadTime\" FROM \"OCRD\" T0 WHERE T0.\"CardCode\" = @p0) AS \"Partner\", " +
                        "(SELECT T2.\"U_RLeadTime\" FROM \"OWHS\" T2 WHERE T2.\"WhsCode\" = @p3) AS \"Warehouse\", " +
                        "(SELECT MIN(T3.\"U_RLeadTime\") FROM \"OADP\" T3) AS \"General\" FROM DUMMY",
                        cardCode ?? "", address ?? "", shipTo ? "S" : "B", whsCode ?? "");
                    foreach (string level in new[] { "Address", "Partner", "Warehouse", "General" })
                    {
                        string value = Convert.ToString(rs.Fields.Item(level).Value);
                        if (string.IsNullOrWhiteSpace(value)) continue;
                        string[] parts = value.Trim().Split(':');
                        int hours, minutes;
                        if (parts.Length == 2 && int.TryParse(parts[0], out hours) && int.TryParse(parts[1], out minutes))
                            return new TimeSpan(hours, minutes, 0);
                    }
                    return TimeSpan.Zero;
                }
            }
        }
    }
}
