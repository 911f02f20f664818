// Replacement of the maker's framework (CylaLia.Core), written from its callers: the one-value query
// with the where values given one by one, as the receipt shortage details' link handler gives them.
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public static T ExecuteSimpleQuery<T>(string token, string table, string resultField, string[] whereFields, object whereValue, params object[] moreWhereValues)
        {
            var values = new object[1 + (moreWhereValues == null ? 0 : moreWhereValues.Length)];
            values[0] = whereValue;
            if (moreWhereValues != null)
                moreWhereValues.CopyTo(values, 1);
            return ExecuteSimpleQuery<T>(token, table, resultField, whereFields, values);
        }
    }
}
