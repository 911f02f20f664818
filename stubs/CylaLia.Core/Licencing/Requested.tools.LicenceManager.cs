// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System;

namespace CylaLia.Core.Licencing
{
    public static partial class LicenceManager
    {
        /// <summary>
        /// The hardware key the licence server gives this installation; the server stand-in refuses
        /// every request, so this throws (callers report that the licence service cannot be reached).
        /// </summary>
        public static string GetHarwareKey()
        {
            throw new InvalidOperationException(LicenceServer.Refusal);
        }
    }
}
