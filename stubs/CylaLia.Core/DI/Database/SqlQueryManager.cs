// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: one
// field of the first row of a table that matches one where field (SqlQueryManager.GetValue),
// the same simple query as QueryManager.ExecuteSimpleQuery.
namespace CylaLia.Core.DI.Database
{
    public static class SqlQueryManager
    {
        /// <summary>The result field of the first row whose where field equals the value; null when none does.</summary>
        public static string GetValue(string token, string table, string resultField, string whereField, object whereValue)
        {
            return QueryManager.ExecuteSimpleQuery<string>(token, table, resultField, whereField, whereValue);
        }
    }
}
