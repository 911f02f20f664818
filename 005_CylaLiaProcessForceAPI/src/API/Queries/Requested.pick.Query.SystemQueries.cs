using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>
            /// The manufacturing order that the production order given (DocEntry) was made for (the
            /// production order's U_MnfOrdDocEntry): DocEntry, DocNum, U_ItemCode; no row when none.
            /// </summary>
            public static CTRecordset GetMORDataFromProductionOrder(string token, int productionOrderDocEntry)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T1.\"DocEntry\", T1.\"DocNum\", T1.\"U_ItemCode\" FROM \"OWOR\" T0 " +
                    "INNER JOIN \"@DORBEFEN_OMOR\" T1 ON T1.\"DocEntry\" = T0.\"U_MnfOrdDocEntry\" WHERE T0.\"DocEntry\" = @p0",
                    productionOrderDocEntry);
                return rs;
            }

            /// <summary>The stock of the item's batch (its number) per warehouse (OBTQ): warehouse code to quantity.</summary>
            public static Dictionary<string, double> GetBatchQuantity(string token, string itemCode, string batch)
            {
                return GetQuantityPerWarehouse(token,
                    "SELECT T0.\"WhsCode\", T0.\"Quantity\" FROM \"OBTQ\" T0 INNER JOIN \"OBTN\" T1 ON T1.\"ItemCode\" = T0.\"ItemCode\" AND T1.\"SysNumber\" = T0.\"SysNumber\" " +
                    "WHERE T0.\"ItemCode\" = @p0 AND T1.\"DistNumber\" = @p1", itemCode, batch);
            }

            /// <summary>The stock of the item's serial number (its system number) per warehouse (OSRQ): warehouse code to quantity.</summary>
            public static Dictionary<string, double> GetSerialNumberQuantity(string token, string itemCode, int sysNumber)
            {
                return GetQuantityPerWarehouse(token,
                    "SELECT \"WhsCode\", \"Quantity\" FROM \"OSRQ\" WHERE \"ItemCode\" = @p0 AND \"SysNumber\" = @p1", itemCode, sysNumber);
            }

            private static Dictionary<string, double> GetQuantityPerWarehouse(string token, string sql, params object[] values)
            {
                var result = new Dictionary<string, double>();
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery(sql, values);
                    while (!rs.EoF)
                    {
                        string whsCode = System.Convert.ToString(rs.Fields.Item("WhsCode").Value);
                        double quantity = System.Convert.ToDouble(rs.Fields.Item("Quantity").Value);
                        result[whsCode] = result.TryGetValue(whsCode, out double known) ? known + quantity : quantity;
                        rs.MoveNext();
                    }
                }
                return result;
            }
        }
    }
}
