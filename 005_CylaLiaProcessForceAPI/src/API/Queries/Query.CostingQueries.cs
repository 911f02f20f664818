using System.Data.Common;
using CylaLia.Core.DI.Database;
using System;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        /// <summary>
        /// The cost roll-up's selection, kept in a local temporary table of item codes ("#" and a name) on the
        /// connection given (the data layer's; the company's when none): the items of a range (empty: open),
        /// an item group and an item properties condition; their bills of materials.
        /// </summary>
        public static partial class CostingQueries
        {
            /// <summary>The costed bill of materials lines (@DORBEFEN_ITC7) of the item revision's costing in the cost category.</summary>
            public static CTRecordset GetITC7Records(string token, string itemCode, string revision, string costCategory)
            {
                CTRecordset rs = QueryManager.CreateRecordset(token);
                rs.DoQuery("SELECT T0.* FROM \"@DORBEFEN_ITC7\" T0 JOIN \"@DORBEFEN_OITC\" T1 ON T1.\"Code\" = T0.\"Code\" " +
                    "WHERE T1.\"U_ItemCode\" = @p0 AND T1.\"U_RevCode\" = @p1 AND T1.\"U_CostCategoryCode\" = @p2 ORDER BY T0.\"LineId\"", itemCode, revision ?? string.Empty, costCategory);
                return rs;
            }

            public static void CreateTempItemsTable(string token, string tempName, DbConnection connection)
            {
                Recordset(token, connection).DoQuery("CREATE LOCAL TEMPORARY TABLE \"#" + tempName + "\" (\"ItemCode\" VARCHAR(50))");
            }

            public static void GetRollUpItems(string token, string fromItem, string toItem, string tempTableName, DbConnection connection)
            {
                FillRollUpItems(token, fromItem, toItem, -1, null, tempTableName, connection);
            }

            public static void GetRollUpItemsMatchingGroup(string token, string fromItem, string toItem, int itemGroup, string tempTableName, DbConnection connection)
            {
                FillRollUpItems(token, fromItem, toItem, itemGroup, null, tempTableName, connection);
            }

            public static void GetRollUpItemsMatchingProperties(string token, string fromItem, string toItem, string propertiesCondition, string tempTableName, DbConnection connection)
            {
                FillRollUpItems(token, fromItem, toItem, -1, propertiesCondition, tempTableName, connection);
            }

            public static void GetRollUpItemsMatchingGroupAndProperties(string token, string fromItem, string toItem, int itemGroup, string propertiesCondition, string tempTableName, DbConnection connection)
            {
                FillRollUpItems(token, fromItem, toItem, itemGroup, propertiesCondition, tempTableName, connection);
            }

            /// <summary>The bills of materials (U_ItemCode, U_Revision) of the items in the table.</summary>
            public static CTRecordset ExtractBillOfMaterials(string token, string tempTableName, DbConnection connection)
            {
                CTRecordset rs = Recordset(token, connection);
                rs.DoQuery("SELECT \"U_ItemCode\", \"U_Revision\" FROM \"@DORBEFEN_OBOM\" WHERE \"U_ItemCode\" IN (SELECT \"ItemCode\" FROM \"" + tempTableName + "\") ORDER BY \"U_ItemCode\", \"U_Revision\"");
                return rs;
            }

            /// <summary>The items in the table (ItemCode) with the code of their bill of materials (BomCode; empty when none).</summary>
            public static CTRecordset GetRollUpAllowedItems2(string token, string tempTableName, DbConnection connection)
            {
                CTRecordset rs = Recordset(token, connection);
                rs.DoQuery("SELECT T0.\"ItemCode\", COALESCE(T1.\"Code\", '') AS \"BomCode\" FROM \"" + tempTableName + "\" T0 LEFT JOIN \"@DORBEFEN_OBOM\" T1 ON T1.\"U_ItemCode\" = T0.\"ItemCode\"");
                return rs;
            }

            private static void FillRollUpItems(string token, string fromItem, string toItem, int itemGroup, string propertiesCondition, string tempTableName, DbConnection connection)
            {
                string sql = "INSERT INTO \"" + tempTableName + "\" (\"ItemCode\") SELECT \"ItemCode\" FROM \"OITM\" WHERE (@p0 = '' OR \"ItemCode\" >= @p0) AND (@p1 = '' OR \"ItemCode\" <= @p1) AND (@p2 = -1 OR \"ItmsGrpCod\" = @p2)";
                if (!string.IsNullOrEmpty(propertiesCondition))
                {
                    sql += " AND \"ItemCode\" IN (SELECT \"ItemCode\" FROM \"OITM\" WHERE (" + propertiesCondition + "))";
                }
                Recordset(token, connection).DoQuery(sql, fromItem ?? string.Empty, toItem ?? string.Empty, itemGroup);
            }

            private static CTRecordset Recordset(string token, DbConnection connection)
            {
                return QueryManager.CreateRecordset(token);
            }
        }
    }
}

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class CostingQueries
        {
            /// <summary>
            /// Recomputes the account costing of every manufacturing order (menu DORBEFEN_RacaMORs, and 001's upgrade
            /// actions of version 3.150). No file gives the costs or accounts it fills: it refuses.
            /// </summary>
            public static void UpdateAccountCostingOnAllMORs(string token = "")
            {
                throw new NotSupportedException("What the manufacturing orders' account costing holds is described in no file of the repository.");
            }
        }
    }
}
