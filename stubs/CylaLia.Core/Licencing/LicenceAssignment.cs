// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: what the
// licence assignment screen asks the licence server. The server stand-in refuses every request: it
// knows no licence, no licence file, no module and no user assignment, and it takes none.

using System;
using System.Collections.Generic;
using LicenceModels = CylaLia.License.Client.Models;

namespace CylaLia.Core.Licencing
{
    public static partial class LicenceManager
    {
        /// <summary>The licence issued for an installation number: none.</summary>
        public static LicenceModels.LicenseInfo GetLicenseInfoByInstallationNumber(string installationNumber)
        {
            return null;
        }

        /// <summary>The licences of the loaded licence files: none.</summary>
        public static List<LicenceModels.LicenseInfo> GetAvailableLicences()
        {
            return new List<LicenceModels.LicenseInfo>();
        }

        /// <summary>The licence among those given for this installation, client version and localization.</summary>
        public static LicenceModels.LicenseInfo SelectLicenceForCompany(List<LicenceModels.LicenseInfo> licences, string installationNumber, string sapMajorVersion, string localization)
        {
            return (licences ?? new List<LicenceModels.LicenseInfo>()).Find(l => l.InstallationNumber == installationNumber && l.SAPVersion == sapMajorVersion);
        }

        /// <summary>Loads a licence file into the licence server: refused; the server's answer is returned ("OK" when taken).</summary>
        public static string LoadLicenceFile(string path)
        {
            return LicenceServer.Refusal;
        }

        /// <summary>Where the company's licence file is and its version: empty, as the server has none.</summary>
        public static string[] GetLicenceFileInfo()
        {
            return new[] { string.Empty, string.Empty };
        }

        /// <summary>The module licences of a licence: none.</summary>
        public static List<string> GetAvailableModulesFromLicence(string licenceUid)
        {
            return new List<string>();
        }

        /// <summary>Quantity, free, start and end date of a module licence: empty, as the server has none.</summary>
        public static string[] GetModuleLicenceUid(string moduleLicence)
        {
            return new[] { string.Empty, string.Empty, string.Empty, string.Empty };
        }

        /// <summary>A user's module licences of a company licence: none.</summary>
        public static List<LicenceModels.UserLicenseAssignment> GetUserLicences(string userName, string licenceUid)
        {
            return new List<LicenceModels.UserLicenseAssignment>();
        }

        /// <summary>How many of a module licence are left to assign: none.</summary>
        public static int GetAvailableLicenceCount(string licenceUid)
        {
            return 0;
        }

        /// <summary>Whether the user holds the client licence a module licence needs: the server grants none.</summary>
        public static bool UserHasSapLicenceIncludingIndirect(string userName, string licenceUid, string token)
        {
            return LicenceServer.Grants(licenceUid);
        }

        private static readonly Dictionary<string, List<LicenceModels.UserLicenseAssignment>> pendingAssignments = new Dictionary<string, List<LicenceModels.UserLicenseAssignment>>();

        /// <summary>Keeps a user's changed assignment until SaveLicenceAssigment sends it.</summary>
        public static void CacheUserLicenceAssigment(string userName, List<LicenceModels.UserLicenseAssignment> assignments)
        {
            lock (pendingAssignments)
            {
                pendingAssignments[userName ?? string.Empty] = assignments;
            }
        }

        /// <summary>Changes the count of a module licence left to assign; the server keeps the counts and has none, so nothing changes.</summary>
        public static void UpdateAvailableLicenceCount(string licenceUid, int change)
        {
        }

        /// <summary>Sends the kept assignments to the licence server: refused when there are any.</summary>
        public static void SaveLicenceAssigment()
        {
            lock (pendingAssignments)
            {
                if (pendingAssignments.Count == 0)
                    return;
                pendingAssignments.Clear();
            }
            throw new AssignCompanyLicenceException(LicenceServer.Refusal);
        }
    }

    public partial class AssignCompanyLicenceException : Exception
    {
        public AssignCompanyLicenceException(string message) : base(message)
        {
        }
    }

    public partial class LicenceServiceConnectionError : Exception
    {
        public LicenceServiceConnectionError(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
