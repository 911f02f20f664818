// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] ties a form initializer to its form type, its form XML (relative to the program's
// folder), the menu entries that open it and the licences those entries need.

using System;

namespace CylaLia.Core.UI.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public partial class LoadFormAttribute : Attribute
    {
        public LoadFormAttribute(string formType, string xmlPath, string[] menuUIDs, params RequiredLicenceType[] licences)
        {
            FormType = formType;
            XmlPath = xmlPath;
            MenuUIDs = menuUIDs ?? new string[0];
            Licences = licences ?? new RequiredLicenceType[0];
        }

        /// <summary>The form type comes from the form XML.</summary>
        public LoadFormAttribute(string xmlPath, string[] menuUIDs, params RequiredLicenceType[] licences)
            : this(null, xmlPath, menuUIDs, licences)
        {
        }

        public string FormType { get; private set; }

        public string XmlPath { get; private set; }

        public string[] MenuUIDs { get; private set; }

        public RequiredLicenceType[] Licences { get; private set; }
    }
}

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

// Replacement of the maker's framework (CylaLia.Core), written from its callers: the form loading
// attribute under the parameter names the schedule results' status change dialog gives it (the id
// of its form type and menu entry, the form XML, the entries that open it, the licence it needs).
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string MenuUid, string XmlFile, string[] ActionUids, RequiredLicenceType RequiredLicence)
            : this(MenuUid, XmlFile, ActionUids, new[] { RequiredLicence })
        {
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] naming the partner the form is restricted to and the licence kind it needs
// (LoadForm(type, xml, menus, PartnerType.NotSet, LicenceType.Full)): the licence kind is checked as
// the required licence of the same name.
namespace CylaLia.Core.UI.Attributes
{
    public partial class LoadFormAttribute
    {
        public LoadFormAttribute(string formType, string xmlPath, string[] menuUIDs, PartnerType partner, LicenceType licence)
            : this(formType, xmlPath, menuUIDs, (RequiredLicenceType)Enum.Parse(typeof(RequiredLicenceType), licence.ToString()))
        {
            Partner = partner;
        }

        /// <summary>The partner the form is restricted to (NotSet: none).</summary>
        public PartnerType Partner { get; private set; }
    }

    public enum PartnerType
    {
        NotSet = 0,
    }

    public enum LicenceType
    {
        Full = 1,
    }
}
