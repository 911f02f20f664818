// Replacement of the maker's framework (CylaLia.Core), written from its callers: the form loading
// attribute under the parameter names the manufacturing order area's screens give it (the menu
// entries that open the screen, the form XML, the licences it needs).
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string XmlPath, string[] FormTypes, RequiredLicenceType RequiredLicensePlatform, RequiredLicenceType RequiredLicensePackage)
            : this(null, XmlPath, FormTypes, new[] { RequiredLicensePlatform, RequiredLicensePackage })
        {
        }

        public LoadFormAttribute(string[] SQL, string XmlFile, RequiredLicenceType RequiredEnterpriseLicense, RequiredLicenceType RequiredProcessForceLicense)
            : this(null, XmlFile, SQL, new[] { RequiredEnterpriseLicense, RequiredProcessForceLicense })
        {
        }

        public LoadFormAttribute(string xmlPath, string menuUID, RequiredLicenceType licence, RequiredLicenceType installLicence)
            : this(null, xmlPath, new[] { menuUID }, new[] { licence, installLicence })
        {
        }
    }
}
