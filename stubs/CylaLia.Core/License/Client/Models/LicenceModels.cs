// Replacement of the maker's licence client (CylaLia.License.Client), written from its callers in this
// repo: the models the licence server hands out. The server stand-in hands out none.

namespace CylaLia.License.Client.Models
{
    /// <summary>A licence kind of a user: assigned or not, and how many of it are left to assign.</summary>
    public partial class UserLicenseAssignment
    {
        public string UserName { get; set; } = string.Empty;

        public string LicenceUid { get; set; } = string.Empty;

        public bool Assigned { get; set; }

        public int Available { get; set; }
    }

    /// <summary>A licence as the licence server describes it (moved here from CylaLia.Core.Licencing, where the
    /// framework stand-in first had it: the licence screens name it in this namespace).</summary>
    public partial class LicenseInfo
    {
        public string LicenseUid { get; set; } = string.Empty;

        public string InstallationNumber { get; set; } = string.Empty;

        public string LocalizationCode { get; set; } = string.Empty;

        public string LocalizationDesc { get; set; } = string.Empty;

        public string SAPVersion { get; set; } = string.Empty;
    }
}
