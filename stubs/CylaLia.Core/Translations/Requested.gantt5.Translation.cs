// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GanttChartForm.cs hands the chart the texts of its model).
using System;
using System.Collections.Generic;
using System.Linq;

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
