// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The data layer of the new costing: a direct connection whose settings the licence server hands out
// (the callers tell the user to configure the licence server connection when it is not there). The
// licence server stand-in hands out nothing, so the layer stays out and gives no connection.

using System.Data;
using System.Data.Common;

namespace CylaLia.Core.DI.Database
{
    /// <summary>The data layer's state; the callers name the working state in several ways.</summary>
    public enum DataLayerState
    {
        Out = 0,
        Disabled = Out, NotConnected = Out,
        Initialized = 1,
        Default = Initialized, Correct = Initialized, Ready = Initialized, Ok = Initialized, Connected = Initialized, LicensedAndConnected = Initialized,
        // Working and loading objects in bulk (callers then load many at once; the scheduling board's
        // save calls it a transaction in progress); the stand-in layer never is.
        Bulk = 2, TransactionInProgress = Bulk,
    }

    public static partial class DataLayer
    {
        public static DataLayerState GetLayerState(string token = "")
        {
            return GetConnection() == null ? DataLayerState.Out : DataLayerState.Initialized;
        }

        /// <summary>A connection to the data layer's database, or null when the licence server gave none.</summary>
        public static DbConnection GetConnection()
        {
            return null;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the data
// layer's connection as the cost roll-up's data extraction asks for it (by token), and a query manager
// told to run on it. The stand-in layer gives no connection, so its queries run on the company's.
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
