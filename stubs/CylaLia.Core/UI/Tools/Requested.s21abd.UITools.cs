// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo (the additional
// batch details screen reads its returns data table's columns through it).
using System.Linq;

namespace CylaLia.Core.UI.Tools
{
    public static partial class UITools
    {
        /// <summary>The name as a form's UID may be written: letters, digits and underscores only.</summary>
        public static string MakeNameCompatible(string name)
        {
            return new string((name ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == '_').ToArray());
        }
    }
}
