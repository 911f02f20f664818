// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The licence check: every licensed entry asks the licence server, and the server stand-in
// refuses every request, so a check that needs a licence fails, no licence is ever assigned,
// and the licence screens find none.

using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.License.Client.Models;

namespace CylaLia.Core.Licencing
{
    public static partial class LicenceManager
    {
        private static string serverAddress;

        private static string serverPort;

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

        /// <summary>Where the licence server is (a setting; the stand-in answers wherever it is).</summary>
        public static void InitializeLicenseManager(string address, string port)
        {
            serverAddress = address;
            serverPort = port;
        }

        public static bool TestConnection()
        {
            return TestConnection(serverAddress, serverPort);
        }

        public static bool TestConnection(string address, string port)
        {
            return LicenceServer.Answers(address, port);
        }

        /// <summary>The licence assigned to the company: none, as the server assigns none.</summary>
        public static LicenseInfo CompanyLicenceInfo => new LicenseInfo();

        public static string CompanyAssignedLicenceUid => string.Empty;

        /// <summary>The server's verdict on a licence for this installation ("OK" when it grants it).</summary>
        public static string ValidateLicence(string licenceUid, string installationNumber, string localization, string version)
        {
            return LicenceServer.Grants(licenceUid) ? "OK" : LicenceServer.Refusal;
        }

        public static void AssignCompanyLicence(string companyDatabase, string licenceUid)
        {
            if (!LicenceServer.Grants(licenceUid)) throw new NoLicenceException(licenceUid);
        }

        public static void ClearCache()
        {
        }

        public static void ResetLicenceInfo()
        {
        }

        public static int TrialDaysLeft()
        {
            return 0;
        }
    }

    public enum MissingLicenseType
    {
        NotMissing,
        NoLicense,
    }

    /// <summary>The logged-on user's licences, as the licence server hands them out (none).</summary>
    public static partial class PermissionsManager
    {
        public static bool TrialMode => false;

        public static void LoadUserLicences()
        {
        }

        /// <summary>The user's licence type; empty, as the server grants none.</summary>
        public static string ReturnUserLicence()
        {
            return string.Empty;
        }

        public static MissingLicenseType IsCurrentlyLoggedUserUIAllowed(string menuUID)
        {
            return LicenceServer.Grants(menuUID) ? MissingLicenseType.NotMissing : MissingLicenseType.NoLicense;
        }

        public static bool HasCurrentlyLoggedUserPFLicenceType(RequiredLicenceType licence)
        {
            return LicenceServer.Grants(licence.ToString());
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
        internal const string Refusal = "The licence server refused the request.";

        internal static bool Grants(string licence)
        {
            return false;
        }

        internal static bool Answers(string address, string port)
        {
            return false;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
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
