using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Queries
{
    public static partial class Query
    {
        public static partial class SystemQueries
        {
            /// <summary>Empties one table of the item details (the item details restoration's first step).</summary>
            public static void RestoreItemDetailsRemoveOldData(string token, string tableName)
            {
                using (CTRecordset rs = QueryManager.CreateRecordset(token))
                {
                    rs.DoQuery("DELETE FROM \"" + tableName.Replace("\"", "\"\"") + "\"");
                }
            }

            /// <summary>The items that the item details restoration gives item details: the item code (first column)
            /// of every item of the company without item details, by item code.</summary>
            // A judgement: no file names the items; after the restoration's first step no item has item details,
            // so every item of the item master data (OITM) gets them, as an item added on the client does.
            public static CTRecordset GetItemsToRestoreItemDetails(string token = "")
            {
                CTRecordset rs = QueryManager.CreateRecordset(token);
                rs.DoQuery("SELECT T0.\"ItemCode\" FROM \"OITM\" T0 WHERE NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_OIDT\" T1 " +
                    "WHERE T1.\"U_ItemCode\" = T0.\"ItemCode\") ORDER BY T0.\"ItemCode\"");
                return rs;
            }
        }
    }
}
