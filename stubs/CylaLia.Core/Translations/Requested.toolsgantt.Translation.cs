// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Translated form definitions: the add-on's form translation file holds, under a form's UID, the
// form's definition (XML) in a language.
using System.Collections.Generic;

namespace CylaLia.Core.Translations
{
    public static partial class Translation
    {
        /// <summary>
        /// The form definition stored under the form's UID for the language, or notFound when the
        /// form translation file has none.
        /// </summary>
        public static string GetTranslatedForm(string lang, string formUid, bool reload, string notFound)
        {
            Dictionary<string, string> table;
            lock (sync)
            {
                if (reload || lang != language || !texts.TryGetValue(TranslationsTypes.Form, out table))
                    table = Load(TranslationsTypes.Form, lang);
            }
            return formUid != null && table.TryGetValue(formUid, out string form) && !string.IsNullOrEmpty(form) ? form : notFound;
        }
    }
}
