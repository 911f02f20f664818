// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System.Collections.Generic;

namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>Translated form definitions already built: form type, then language, then the form's XML.</summary>
        public static Dictionary<string, Dictionary<string, string>> translations = new Dictionary<string, Dictionary<string, string>>();
    }
}
