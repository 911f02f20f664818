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

            /// <summary>
            /// The substitutes (DORBEFEN_SIT1) of the item and revision valid on the date: the ones set for the BOM of
            /// the given item and revision (DORBEFEN_SIT2, not disabled; its ratio first) or, without such a line, the
            /// ones marked default for all BOMs. Columns SubstituteCode, SubstituteRevCode, Ratio, InStock (in the
            /// warehouse), RequiredQuantity (the required quantity of the manufacturing order line given times the ratio).
            /// </summary>
            public static CTRecordset GetSubstituteItems(string token, string itemCode, string revisionCode, string bomItemCode, string bomRevisionCode, System.DateTime date, int baseEntry, int baseLineNo, string whsCode)
            {
                var rs = new CTRecordset(token);
                rs.DoQuery("SELECT T0.\"U_SItemCode\" AS \"SubstituteCode\", T0.\"U_SRevision\" AS \"SubstituteRevCode\", " +
                    "COALESCE(T1.\"U_Ratio\", T0.\"U_Ratio\", 1) AS \"Ratio\", COALESCE(T2.\"OnHand\", 0) AS \"InStock\", " +
                    "COALESCE((SELECT M.\"U_Result\" FROM \"@DORBEFEN_MOR3\" M WHERE M.\"DocEntry\" = @p5 AND M.\"LineId\" = @p6), 0) * COALESCE(T1.\"U_Ratio\", T0.\"U_Ratio\", 1) AS \"RequiredQuantity\" " +
                    "FROM \"@DORBEFEN_SIT1\" T0 " +
                    "LEFT JOIN \"@DORBEFEN_SIT2\" T1 ON T1.\"Code\" = T0.\"Code\" AND T1.\"U_ParentLineNo\" = CAST(T0.\"LineId\" AS VARCHAR(11)) " +
                    "AND T1.\"U_BomCode\" = @p2 AND T1.\"U_BomRevCode\" = @p3 " +
                    "LEFT JOIN \"OITW\" T2 ON T2.\"ItemCode\" = T0.\"U_SItemCode\" AND T2.\"WhsCode\" = @p7 " +
                    "WHERE T0.\"Code\" = @p0 AND COALESCE(T0.\"U_Revision\", '') = @p1 " +
                    "AND (T0.\"U_ValidFrom\" IS NULL OR T0.\"U_ValidFrom\" <= @p4) AND (T0.\"U_ValidTo\" IS NULL OR T0.\"U_ValidTo\" >= @p4) " +
                    "AND (T1.\"Code\" IS NULL AND T0.\"U_IsDefault\" = 'Y' OR T1.\"Code\" IS NOT NULL AND COALESCE(T1.\"U_DisableSubs\", 'N') <> 'Y' " +
                    "AND (T1.\"U_ValidFrom\" IS NULL OR T1.\"U_ValidFrom\" <= @p4) AND (T1.\"U_ValidTo\" IS NULL OR T1.\"U_ValidTo\" >= @p4)) " +
                    "ORDER BY T0.\"LineId\"",
                    itemCode, revisionCode ?? "", bomItemCode, bomRevisionCode, date, baseEntry, baseLineNo, whsCode);
                return rs;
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
