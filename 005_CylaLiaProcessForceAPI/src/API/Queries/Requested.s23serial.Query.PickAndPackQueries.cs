using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class PickAndPackQueries
        {
            /// <summary>
            /// Whether one of the serials (manufacturer serial, internal serial or batch id) already stands in OSRN
            /// for the item: quantityOSRQ is its quantity in the warehouse (OSRQ; 0 when it is not there, an in-stock
            /// one found first) and outTuple the serial found (item, internal serial, manufacturer serial, batch id).
            /// </summary>
            public static bool CheckIfThereIsSerialInOSRN(string token, string itemCode, string whsCode, List<string> mnfSerialNumbers,
                List<string> intSerialNumbers, List<string> batchIds, out int quantityOSRQ, out Tuple<string, string, string, string> outTuple)
            {
                quantityOSRQ = 0;
                var parameters = new List<object> { itemCode, whsCode };
                string where = SerialConditions(parameters, "T0.\"MnfSerial\"", "T0.\"DistNumber\"", "T0.\"LotNumber\"", mnfSerialNumbers, intSerialNumbers, batchIds);
                outTuple = null;
                if (where == null)
                    return false;
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T0.\"ItemCode\", T0.\"DistNumber\", T0.\"MnfSerial\", T0.\"LotNumber\", COALESCE(T1.\"Quantity\", 0) AS \"Quantity\" " +
                        "FROM \"OSRN\" T0 LEFT JOIN \"OSRQ\" T1 ON T1.\"ItemCode\" = T0.\"ItemCode\" AND T1.\"SysNumber\" = T0.\"SysNumber\" AND T1.\"WhsCode\" = @p1 " +
                        "WHERE T0.\"ItemCode\" = @p0 AND (" + where + ") ORDER BY 5 DESC", parameters.ToArray());
                    if (rs.EoF)
                        return false;
                    quantityOSRQ = Convert.ToInt32(rs.Fields.Item("Quantity").Value);
                    outTuple = SerialFound(rs);
                    return true;
                }
            }

            /// <summary>
            /// Whether one of the serials stands on a picked line of a pick receipt (@DORBEFEN_PRE2); outTuple is the
            /// receipt's number and the serial found (internal serial, manufacturer serial, batch id).
            /// </summary>
            public static bool CheckIfThereIsSerialAtPickedItemsOfPickReceipt(string token, List<string> mnfSerialNumbers,
                List<string> intSerialNumbers, List<string> batchIds, out Tuple<string, string, string, string> outTuple)
            {
                var parameters = new List<object>();
                string where = SerialConditions(parameters, "T1.\"U_SnMnfNumber\"", "T1.\"U_SnDistNumber\"", "T1.\"U_SnLotNumber\"", mnfSerialNumbers, intSerialNumbers, batchIds);
                outTuple = null;
                if (where == null)
                    return false;
                using (var rs = new CTRecordset(token))
                {
                    rs.DoQuery("SELECT T0.\"DocNum\", T1.\"U_SnDistNumber\", T1.\"U_SnMnfNumber\", T1.\"U_SnLotNumber\" " +
                        "FROM \"@DORBEFEN_OPRE\" T0 INNER JOIN \"@DORBEFEN_PRE2\" T1 ON T1.\"DocEntry\" = T0.\"DocEntry\" WHERE " + where, parameters.ToArray());
                    if (rs.EoF)
                        return false;
                    outTuple = SerialFound(rs);
                    return true;
                }
            }

            private static Tuple<string, string, string, string> SerialFound(CTRecordset rs)
            {
                return Tuple.Create(Convert.ToString(rs.Fields.Item(0).Value), Convert.ToString(rs.Fields.Item(1).Value),
                    Convert.ToString(rs.Fields.Item(2).Value), Convert.ToString(rs.Fields.Item(3).Value));
            }

            // "field IN (@pN, ...)" for each list with values, joined by OR; null when all are empty.
            private static string SerialConditions(List<object> parameters, string mnfField, string intField, string batchField, params List<string>[] lists)
            {
                var fields = new[] { mnfField, intField, batchField };
                var conditions = new List<string>();
                for (int i = 0; i < fields.Length; i++)
                {
                    if (lists[i] == null || lists[i].Count == 0)
                        continue;
                    conditions.Add(fields[i] + " IN (" + string.Join(", ", lists[i].Select(v => { parameters.Add(v); return "@p" + (parameters.Count - 1); })) + ")");
                }
                return conditions.Count == 0 ? null : string.Join(" OR ", conditions);
            }
        }
    }
}
