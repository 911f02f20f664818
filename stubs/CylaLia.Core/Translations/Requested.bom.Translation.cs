// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A form's definition in a language, for a form whose definition the caller has already read.
using System.Xml;

namespace CylaLia.Core.Translations
{
    public static partial class Translation
    {
        /// <summary>
        /// The form definition stored under the form's UID for the language; where the form
        /// translation file has none, the definition given (the form in its own language), or
        /// notFound when none is given. translatedFormUid names the copy the caller reads.
        /// </summary>
        public static string GetTranslatedForm(string lang, string formUid, bool reload, string notFound, XmlDocument form, string translatedFormUid)
        {
            string translated = GetTranslatedForm(lang, formUid, reload, null);
            if (translated != null)
            {
                return translated;
            }
            return form != null ? form.OuterXml : notFound;
        }
    }
}
