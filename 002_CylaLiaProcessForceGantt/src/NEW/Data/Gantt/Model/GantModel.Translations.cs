using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CylaLia.ProcessForce.Gantt.NEW.Data.Gantt.Model
{
    /// <summary>
    /// The model's change notification, its translations (keys of the "DORBEFEN_GANTTChart" model,
    /// as the add-on hands them over) and the number format of the package.
    /// </summary>
    public partial class GantModel : INotifyPropertyChanged
    {
        private const string TranslationModel = "DORBEFEN_GANTTChart";

        private Dictionary<string, string> _translations = new Dictionary<string, string>();

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Decimal places of quantities (from the package; 2 when it gives none).</summary>
        public static int DecimalPlaces { get; set; } = 2;

        public static string DecimalSeparator { get; set; } = ".";

        public static string ThousendSeparator { get; set; } = " ";

        /// <summary>Day names shown on the date scale; the date scale falls back to its own when unset.</summary>
        public static Dictionary<DayOfWeek, string> DayOfWeekTranslations { get; set; }

        /// <summary>Document type names shown in the shortage report, by document type.</summary>
        public static Dictionary<string, string> DocumentTypesTranslations { get; set; } = new Dictionary<string, string>();

        /// <summary>Takes the translations the add-on sends (key, text).</summary>
        public void SetTranslations(IEnumerable<Tuple<string, string>> translations)
        {
            var dictionary = new Dictionary<string, string>();
            foreach (var translation in translations)
                dictionary[translation.Item1] = translation.Item2;
            _translations = dictionary;
            OnPropertyChanged(string.Empty);
        }

        /// <summary>The translation key of a text of the chart.</summary>
        public string GetPath(string name)
        {
            return TranslationModel + name;
        }

        /// <summary>The translated text of a key; the bare name when the key has no translation.</summary>
        public string GetTranslation(string path)
        {
            string text;
            if (path != null && _translations.TryGetValue(path, out text))
                return text;
            return path != null && path.StartsWith(TranslationModel) ? path.Substring(TranslationModel.Length) : path;
        }
    }
}
