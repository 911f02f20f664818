// Replacement of the maker's framework (CylaLia.Core), written from its callers: the framework's
// direct connection to the company database (the same PostgreSQL database the DI stand-in serves),
// used by its queries so that values go in as parameters.
using System;
using Npgsql;

namespace CylaLia.Core.DI.Database
{
    internal static class DirectConnection
    {
        internal static string ConnectionString
        {
            get
            {
                string s = Environment.GetEnvironmentVariable("SBO_DI_CONNECTION");
                return string.IsNullOrEmpty(s) ? "Host=127.0.0.1;Username=postgres;Database=sbo" : s;
            }
        }

        internal static NpgsqlConnection Open()
        {
            var connection = new NpgsqlConnection(ConnectionString);
            connection.Open();
            return connection;
        }
    }
}
