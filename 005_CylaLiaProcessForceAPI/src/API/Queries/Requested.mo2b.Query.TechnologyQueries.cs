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
            /// The items (ItemCode) the manufacturing orders make: each order's header item and the
            /// items of its co-product (DORBEFEN_MOR1) and scrap (DORBEFEN_MOR4) lines, each once.
            /// </summary>
            public static CTRecordset GetItemCodesForSalesOrdersForMORs(string token, List<int> docEntries)
            {
                var rs = new CTRecordset(token);
                if (docEntries == null || docEntries.Count == 0)
                    return rs;
                string parameters = string.Join(", ", docEntries.Select((d, i) => "@p" + i));
                rs.DoQuery(
                    "SELECT T0.\"U_ItemCode\" AS \"ItemCode\" FROM \"@DORBEFEN_OMOR\" T0 WHERE T0.\"DocEntry\" IN (" + parameters + ") " +
                    "UNION SELECT T1.\"U_ItemCode\" FROM \"@DORBEFEN_MOR1\" T1 WHERE T1.\"DocEntry\" IN (" + parameters + ") AND COALESCE(T1.\"U_ItemCode\", '') <> '' " +
                    "UNION SELECT T2.\"U_ItemCode\" FROM \"@DORBEFEN_MOR4\" T2 WHERE T2.\"DocEntry\" IN (" + parameters + ") AND COALESCE(T2.\"U_ItemCode\", '') <> ''",
                    docEntries.Cast<object>().ToArray());
                return rs;
            }
        }
    }
}
