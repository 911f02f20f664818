/*
 * Reads UI/Translations/forms.xml from the current directory on every call and returns an item's
 * text for one language. It returns an empty string when nothing matches.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
  internal class TranslationExtractor
  {
    public static string GetItemTranslation(string formUid, string itemUid, string language)
    {
      string fallbackValue;
      XDocument manifestDocument = XDocument.Load(Path.Combine(System.Environment.CurrentDirectory, "UI/Translations/forms.xml"));
      // Trailing digits are stripped from formUid, so "Frm12" becomes "Frm". The resulting path is
      // compared as literal text with each item's path attribute, not evaluated.
      string itemPath = $"/Application/forms/action[@type=\"add\"]/form[@uid=\"{Regex.Replace(formUid, @"\d+$", string.Empty)}\"]/items/action[@type=\"add\"]/item[@uid=\"{itemUid}\"]/specific";
      var translationNodes = manifestDocument.Descendants("item")
        .Where((node => node.Attribute("path").Value == itemPath))
        .Select((node => node.Descendants("translation")));

      if (translationNodes.Any())
      {
        // Only the first matching item's translations are searched.
        var translations = translationNodes.First().Where((node => node.Attribute("lang").Value == language)).Select((node => node.Value));
        fallbackValue = translations.Any() ? translations.First() : string.Empty;
      }
      else
        fallbackValue = string.Empty;

      return fallbackValue;
    }
  }
}
