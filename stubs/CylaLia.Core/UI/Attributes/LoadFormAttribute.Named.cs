// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] in the named form: the form type (FormBaseName), the menu entry that opens it (PostFix),
// the form XML (Path) and the licence the entry needs (LicenceRequired1, one of PFLicenceTypes).

namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string FormBaseName = null, string PostFix = null, string Path = null, RequiredLicenceType LicenceRequired1 = RequiredLicenceType.None)
            : this(FormBaseName, Path, PostFix == null ? null : new[] { PostFix }, LicenceRequired1)
        {
        }
    }

    /// <summary>The licences that the named [LoadForm] form names.</summary>
    public static class PFLicenceTypes
    {
        public const RequiredLicenceType PF_EMPLOYEE_CALENDAR = RequiredLicenceType.PF_EMPLOYEE_CALENDAR;
    }
}
