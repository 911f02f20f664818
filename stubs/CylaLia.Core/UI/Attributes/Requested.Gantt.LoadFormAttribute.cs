// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] with one menu entry, the licence the form needs and the licence its menu entry needs.
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string formType, string filename, string menuItemUid, RequiredLicenceType requiredLicenceTypes, RequiredLicenceType installRequielendLicenceTypes)
            : this(formType, filename, menuItemUid == null ? null : new[] { menuItemUid }, requiredLicenceTypes, installRequielendLicenceTypes)
        {
        }
    }
}
