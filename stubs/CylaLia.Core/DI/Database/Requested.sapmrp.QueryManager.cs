// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// the simple query run on the add-on's own connection (no token), as callers name it
// (ExecuteSimpleParameters(), ExecuteSimpleParameters(parameters: new object[] { ... })).
namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager
    {
        public CTRecordset ExecuteSimpleParameters(params object[] parameters)
        {
            return ExecuteSimpleParameters(string.Empty, parameters);
        }
    }
}
