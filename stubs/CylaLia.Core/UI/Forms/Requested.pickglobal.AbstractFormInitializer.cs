// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>The form type of this initializer (its [LoadForm] form type), as the initializers read it.</summary>
        public string FormType
        {
            get { return FormTypeEx; }
        }

        /// <summary>Points the initializer at the form XML to load (relative to the program's folder).</summary>
        public void SetPathToFormXML(string xmlPath)
        {
            XmlPath = xmlPath;
        }

        /// <summary>The same form type, under the name some initializers read it by.</summary>
        protected string formTypeEx
        {
            get { return FormTypeEx; }
        }
    }
}
