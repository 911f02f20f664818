// Members of the data selector that its code (DataSelectorForm.cs) and its callers use but that no
// copy of the class declares.

using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.DataSelector
{
    internal partial class DataSelectorForm
    {
        /// <summary>The entry the selector form is registered under ([LoadForm] menus).</summary>
        private const string FormInitializator = "DataSelector";

        /// <summary>The SQL the selector lists (set through DataTable with a string).</summary>
        private static string sqlQuery = string.Empty;

        /// <summary>Values to list without SQL: each key a column, its values the rows.</summary>
        public static Dictionary<string, List<string>> dataCollection;

        /// <summary>The column the search box looks in (the first column when empty); used once.</summary>
        public static string FindByColumnName = string.Empty;

        /// <summary>Text put into the search box when the selector opens; used once.</summary>
        public static string InitSearchPhrase = string.Empty;

        /// <summary>Whether the selector shows itself after loading, or its opener does.</summary>
        public static bool AutoHandleVisibility = true;

        /// <summary>When the list has one row, that row is chosen without showing the selector.</summary>
        public static bool AutoCallWhenOneResult = true;
    }
}
