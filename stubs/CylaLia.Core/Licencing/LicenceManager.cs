// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The licence check: every licensed entry asks the licence server, and the server stand-in
// refuses every request, so a check that needs a licence fails.
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.Core.Licencing
{
    public static partial class LicenceManager
    {
        /// <summary>Throws NoLicenceException unless every licence named (None aside) is granted by the licence server.</summary>
        public static void CheckLicence(params RequiredLicenceType[] licences)
        {
            foreach (RequiredLicenceType licence in (licences ?? new RequiredLicenceType[0]).Where(l => l != RequiredLicenceType.None))
            {
                if (!LicenceServer.Grants(licence.ToString()))
                {
                    throw new NoLicenceException(licence.ToString());
                }
            }
        }
    }

    public partial class NoLicenceException : Exception
    {
        public NoLicenceException(string licence)
            : base("No licence for " + licence + ": the licence server refused the request.")
        {
        }
    }

    /// <summary>The licence server stand-in: it refuses every request.</summary>
    internal static class LicenceServer
    {
        internal static bool Grants(string licence)
        {
            return false;
        }
    }
}
