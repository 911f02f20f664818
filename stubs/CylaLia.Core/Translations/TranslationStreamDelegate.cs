// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using System.IO;

namespace CylaLia.Core.Translations
{
    /// <summary>The add-on's translation file of one kind, or null where it has none.</summary>
    public delegate Stream TranslationStreamDelegate(TranslationsTypes translationsType);

    public enum TranslationsTypes
    {
        Message,
        Form,
        FormColumnName,
        SapForm,
        Cfl,
        Mobile
    }
}
