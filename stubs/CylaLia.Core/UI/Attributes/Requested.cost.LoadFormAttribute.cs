// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] written with named arguments: form type, XML file, menu entries, the licence the form needs
// and the licence its menu entries need.
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string domTypeEx, string xmlFile, string[] menuAs, RequiredLicenceType ProcessForceLicencePermission, RequiredLicenceType InventoryLicencePermission)
            : this(domTypeEx, xmlFile, menuAs, new[] { ProcessForceLicencePermission, InventoryLicencePermission })
        {
        }
    }
}
