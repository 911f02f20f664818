// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// [LoadForm] naming the partner the form is restricted to and the licence kind it needs
// (LoadForm(type, xml, menus, PartnerType.NotSet, LicenceType.Full)): the licence kind is checked as
// the required licence of the same name.
using System;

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
