// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the simple query under the parameter names some screens call it with (HANASchema: the token,
// query: the table, columnName: the result field, whereCondition: the field compared, parameters:
// its value).
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public static T ExecuteSimpleQuery<T>(string HANASchema, string query, string columnName, string whereCondition, string parameters)
        {
            return ExecuteSimpleQuery<T>(HANASchema, query, columnName, new[] { whereCondition }, new object[] { parameters });
        }
    }
}
