// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the data
// layer's connection as the cost roll-up's data extraction asks for it (by token), and a query manager
// told to run on it. The stand-in layer gives no connection, so its queries run on the company's.
using System.Data.Common;

namespace CylaLia.Core.DI.Database
{
    public static partial class DataLayer
    {
        public static DbConnection GetConnection(string token)
        {
            return GetConnection();
        }
    }

    public partial class QueryManager
    {
        /// <summary>The data layer's connection the query is meant for (none from the stand-in layer).</summary>
        public DbConnection Connection { get; private set; }

        public void SetConnection(DbConnection connection)
        {
            Connection = connection;
        }
    }
}
