// The product's own API (rewritten from its callers in this repo): the translation files of the
// API, handed to the framework as its translation resolver by the Gantt hosts (002) and used by the
// UI part (004) as the fallback for messages.
using System.IO;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.API.UI.Translations
{
    public static partial class GetTranslationResources
    {
        /// <summary>
        /// The API's own translation file of the kind, embedded in this assembly under
        /// CylaLia.ProcessForce.API.UI.Translations; null where this assembly holds none. The caller
        /// owns the stream.
        /// </summary>
        public static Stream TranslationStreamDelegate(TranslationsTypes translationsType)
        {
            string file;
            switch (translationsType)
            {
                case TranslationsTypes.Message: file = "messages.xml"; break;
                case TranslationsTypes.Form: file = "forms.xml"; break;
                case TranslationsTypes.FormColumnName: file = "formsColumnNames.xml"; break;
                case TranslationsTypes.SapForm: file = "sapforms.xml"; break;
                case TranslationsTypes.Cfl: file = "cfls.xml"; break;
                case TranslationsTypes.Mobile: file = "mobile.xml"; break;
                default: return null;
            }
            return typeof(GetTranslationResources).Assembly.GetManifestResourceStream("CylaLia.ProcessForce.API.UI.Translations." + file);
        }
    }
}
