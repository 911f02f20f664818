// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The open data selectors: the one shown last and what each selector form was opened for.
using System.Collections.Generic;

namespace CylaLia.Core.UI.Tools.DataSelector
{
    public static partial class DataSelectorHolder
    {
        public static string FormUid { get; set; }

        public static SortedList<int, Dictionary<string, object>> Values { get; set; }

        public static Dictionary<string, DataSelectotEventArgs> Representations { get; } = new Dictionary<string, DataSelectotEventArgs>();

        /// <summary>Forgets the selector shown last.</summary>
        public static void Dispose()
        {
            if (FormUid != null) Representations.Remove(FormUid);
            FormUid = null;
            Values = null;
        }
    }
}
