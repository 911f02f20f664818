// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Forms
{
    public abstract partial class AbstractFormInitializer
    {
        /// <summary>Set by an initializer that wants its form definition kept for later loads.</summary>
        protected bool StoreXMLFile { get; set; }

        /// <summary>
        /// True while a form is initialized from a kept definition instead of the XML file. This
        /// framework keeps none (every form is built from its XML file), so it stays false.
        /// </summary>
        protected bool LoadedFromDictionary { get; set; }
    }
}
