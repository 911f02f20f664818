// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] naming the kind of item the screen is, besides its one licence
// (LoadForm(xml, menus, licence, ItemType.User)).
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string xmlPath, string[] menuUIDs, RequiredLicenceType licence, ItemType itemType)
            : this(xmlPath, menuUIDs, licence)
        {
            ItemType = itemType;
        }

        /// <summary>The kind of item the screen is (User: one of the add-on's own).</summary>
        public ItemType ItemType { get; private set; }
    }

    public enum ItemType
    {
        User,
    }
}
