/*
 * Returns a stream of translation XML for each TranslationsTypes value. It prefers a file under
 * the relative folder UI\Translations and otherwise falls back to a resource embedded in the
 * executing assembly. For messages, the fallback is instead the TranslationStreamDelegate in
 * API.UI.Translations. The caller gets an open stream and is responsible for disposing it.
 */
using System;
using System.IO;
using System.Reflection;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Translations
{
  public static class GetTranslationResources
  {
    public static Stream TranslationStreamDelegate(TranslationsTypes translationsType)
    {
      switch (translationsType)
      {
        case TranslationsTypes.Cfl:
          // The relative path resolves against the process's current directory. Checking for the
          // file and opening it are two separate steps, so File.OpenRead can still throw if the
          // file goes away in between.
          return File.Exists(@"UI\Translations\cfls.xml")
            ? File.OpenRead(@"UI\Translations\cfls.xml")
            : Assembly.GetExecutingAssembly().GetManifestResourceStream($"CylaLia.ProcessForce.UI.Translations.cfls.xml");
        case TranslationsTypes.Form:
          return File.Exists(@"UI\Translations\forms.xml")
            ? File.OpenRead(@"UI\Translations\forms.xml")
            : Assembly.GetExecutingAssembly()
              .GetManifestResourceStream($"CylaLia.ProcessForce.UI.Translations.forms.xml");
        case TranslationsTypes.FormColumnName:
          return File.Exists(@"UI\Translations\formsColumnNames.xml")
            ? File.OpenRead(@"UI\Translations\formsColumnNames.xml")
            : Assembly.GetExecutingAssembly()
              .GetManifestResourceStream($"CylaLia.ProcessForce.UI.Translations.formsColumnNames.xml");
        case TranslationsTypes.Message:
          // When the file is absent, the same translation type is handed to the other
          // TranslationStreamDelegate rather than to an embedded resource.
          return File.Exists(@"UI\Translations\messages.xml")
            ? File.OpenRead(@"UI\Translations\messages.xml")
            : API.UI.Translations.GetTranslationResources.TranslationStreamDelegate(translationsType);
        case TranslationsTypes.Mobile:
          return File.Exists(@"UI\Translations\mobile.xml")
            ? File.OpenRead(@"UI\Translations\mobile.xml")
            : Assembly.GetExecutingAssembly()
              .GetManifestResourceStream($"CylaLia.ProcessForce.UI.Translations.mobile.xml");
        case TranslationsTypes.SapForm:
          return File.Exists(@"UI\Translations\sapforms.xml")
            ? File.OpenRead(@"UI\Translations\sapforms.xml")
            : Assembly.GetExecutingAssembly()
              .GetManifestResourceStream($"CylaLia.ProcessForce.UI.Translations.sapforms.xml");
        // Any value not listed above throws here instead of returning null.
        default:
          throw new Exception("This translation type for ProcessForce cannot be resolved.");
      }
    }
  }
}
