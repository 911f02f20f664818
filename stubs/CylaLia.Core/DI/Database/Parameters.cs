// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a value written into query text as a SQL literal (the callers place it after "=" in the WHERE
// clause of the text they build), as the query manager writes its parameters into a query.

namespace CylaLia.Core.DI.Database
{
    public static class Parameters
    {
        public static string ParseParameter(object value)
        {
            return QueryManager.ToSqlLiteral(value);
        }
    }
}
