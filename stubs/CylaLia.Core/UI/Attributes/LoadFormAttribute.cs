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
