/*
 * Resolves display text for the key passed as the converter parameter. A bound dictionary of
 * overrides wins when it contains the key; otherwise the shared translation lookup supplies the
 * text. That lookup is also the fallback on any exception, such as a bound value that is not a
 * string dictionary.
 */
using CylaLia.Core.Translations;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace CylaLia.ProcessForce.Gantt.NEW.Converters
{
    class TranslationConverter : IValueConverter
    {
        /// <summary>
        /// Loads the Default message translations once, before this converter's first use.
        /// </summary>
        static TranslationConverter()
        {
            Translation.LoadMessageTranslations("Default");
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Unset values skip the dictionary and go straight to the translation lookup.
                if (ConverterHelper.IsValueSet(value))
                {
                    Dictionary<string, string> dict = (Dictionary<string, string>)value;
                    string key = parameter.ToString();
                    if (dict.ContainsKey(key))
                    {
                        return dict[key];
                    }
                }
                return Translation.GetTranslatedMessage(parameter.ToString());
            }
            catch
            {
                return Translation.GetTranslatedMessage(parameter.ToString());
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
