// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System.Collections.Generic;

namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>Per form type, the items that take the cursor when the form goes to add or find mode.</summary>
        public static Dictionary<string, FormVisualBehaviour> VisualBehaviour = new Dictionary<string, FormVisualBehaviour>();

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

    /// <summary>The items of a form type that take the cursor in add mode and in find mode.</summary>
    public partial class FormVisualBehaviour
    {
        public string GoToAddModeItemUID { get; set; }

        public string GoToFindModeItemUID { get; set; }
    }
}
