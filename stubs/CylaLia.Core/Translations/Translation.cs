// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Translated texts by key, read from the add-on's own translation files (XML) as the add-on hands
// them out through CoreConfiguration.Translations.TranslationPathInvoker. A key with no
// translation stands for itself, with a message's arguments after it (a choose-from-list key: a
// "Translation with id" text).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace CylaLia.Core.Translations
{
    public static partial class Translation
    {
        private static readonly object sync = new object();

        private static readonly Dictionary<TranslationsTypes, Dictionary<string, string>> texts = new Dictionary<TranslationsTypes, Dictionary<string, string>>();

        private static string language = "ln_English";

        public static void LoadMessageTranslations(string lang)
        {
            Load(TranslationsTypes.Message, lang);
        }

        public static void LoadCFLTranslations(string lang)
        {
            Load(TranslationsTypes.Cfl, lang);
        }

        public static void LoadSAPTranslations(string lang)
        {
            Load(TranslationsTypes.SapForm, lang);
        }

        /// <summary>The key's text with the arguments in its places; a key with no translation shows with its arguments after it.</summary>
        public static string GetTranslatedMessage(string key, params object[] args)
        {
            string text = Lookup(TranslationsTypes.Message, key), shown = Format(text, args);
            return text == key && shown == text && args != null && args.Length > 0 ? text + " " + string.Join(" ", args) : shown;
        }

        public static string GetTranslatedSAPMessage(string key)
        {
            return Lookup(TranslationsTypes.SapForm, key);
        }

        public static string GetTranslatedColumnName(string key)
        {
            return Lookup(TranslationsTypes.FormColumnName, key);
        }

        /// <summary>A key with no choose-from-list translation comes back as a "Translation with id" text: the
        /// callers that translate a label word by word keep the word then.</summary>
        public static string GetTranslatedCFLMessage(string key)
        {
            string text = Lookup(TranslationsTypes.Cfl, key);
            return key != null && text == key ? "Translation with id " + key + " not found" : text;
        }

        private static string Format(string text, object[] args)
        {
            if (args == null || args.Length == 0) return text;
            try
            {
                return string.Format(text, args);
            }
            catch (FormatException)
            {
                return text + " " + string.Join(" ", args);
            }
        }

        private static string Lookup(TranslationsTypes type, string key)
        {
            if (key == null) return string.Empty;
            Dictionary<string, string> table;
            lock (sync)
            {
                if (!texts.TryGetValue(type, out table)) table = Load(type, language);
            }
            return table.TryGetValue(key, out string text) ? text : key;
        }

        /// <summary>
        /// Reads a translation file: each element with a key attribute ("key", "id" or "name")
        /// holds its text for the language as an attribute or a child element named after the
        /// language, or else as its own text.
        /// </summary>
        private static Dictionary<string, string> Load(TranslationsTypes type, string lang)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            lock (sync)
            {
                language = string.IsNullOrEmpty(lang) ? language : lang;
                texts[type] = table;
                TranslationStreamDelegate invoker = CoreConfiguration.Translations.TranslationPathInvoker;
                if (invoker == null) return table;
                using (Stream stream = invoker(type))
                {
                    if (stream == null) return table;
                    XmlDocument document = new XmlDocument();
                    document.Load(stream);
                    foreach (XmlElement element in document.SelectNodes("//*").OfType<XmlElement>())
                    {
                        string key = new[] { "key", "id", "name" }.Select(element.GetAttribute).FirstOrDefault(k => !string.IsNullOrEmpty(k));
                        if (key == null) continue;
                        string text = element.HasAttribute(language) ? element.GetAttribute(language)
                            : element.SelectSingleNode(language) is XmlElement child ? child.InnerText
                            : element.HasChildNodes && element.ChildNodes.OfType<XmlNode>().All(n => n is XmlText || n is XmlCDataSection) ? element.InnerText
                            : null;
                        if (text != null) table[key] = text;
                    }
                }
            }
            return table;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A form's definition in a language, for a form whose definition the caller has already read.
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GanttChartForm.cs hands the chart the texts of its model).
namespace CylaLia.Core.Translations
{
    public static partial class Translation
    {
        /// <summary>The message translations of a model: those whose key begins with the model's name (keys kept whole).</summary>
        public static List<KeyValuePair<string, string>> GetTrasnlationsForModel(string model)
        {
            Dictionary<string, string> table;
            lock (sync)
            {
                if (!texts.TryGetValue(TranslationsTypes.Message, out table)) table = Load(TranslationsTypes.Message, language);
            }
            return table.Where(p => p.Key.StartsWith(model, StringComparison.Ordinal)).ToList();
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Translated form definitions: the add-on's form translation file holds, under a form's UID, the
// form's definition (XML) in a language.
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
