// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
using SAPbouiCOM;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>Empties the combo box and leaves it the one value given, with no description.</summary>
        public static void ClearComboBox(ComboBox comboBox, string value)
        {
            ClearComboBox(comboBox, value, string.Empty);
        }
    }
}
