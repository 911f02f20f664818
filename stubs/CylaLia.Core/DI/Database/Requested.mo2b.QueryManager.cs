// Replacement of the maker's framework (CylaLia.Core), written from its callers: a query manager is
// used in a using block (the MO handler's sales order pickers); its end lets go of the parameters.
using System;

namespace CylaLia.Core.DI.Database
{
    public partial class QueryManager : IDisposable
    {
        public void Dispose()
        {
            parameters.Clear();
        }
    }
}
