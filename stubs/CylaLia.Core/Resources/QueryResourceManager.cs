// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The framework's named queries: GetResurce(name) gives the text of the query of that name.
using System;
using System.Collections.Generic;

namespace CylaLia.Core.Resources
{
    public static class QueryResourceManager
    {
        private static readonly Dictionary<string, string> Queries = new Dictionary<string, string>
        {
            // The user's own decimal and thousands separators ({0}: the user's internal number), where the user has them.
            { "GetPrecisionForUser", "SELECT \"DecSep\", \"ThousSep\" FROM \"OUSR\" WHERE \"USERID\" = {0} AND \"DecSep\" IS NOT NULL AND \"ThousSep\" IS NOT NULL" },
        };

        public static string GetResurce(string name)
        {
            string text;
            if (!Queries.TryGetValue(name, out text))
            {
                throw new ArgumentException("No query is named " + name + ".");
            }
            return text;
        }
    }
}
