using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools.Converters;

namespace CylaLia.ProcessForce.API.Tools.Converters
{
    /// <summary>
    /// The number converter the order recommendation transfer reads the client's numbers with: it
    /// takes the company's decimal separator (OADM.DecSep) again before a transfer.
    /// </summary>
    public static class InternalDoubleConverter
    {
        public static void RefreshSeparators()
        {
            string separator = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "DecSep");
            if (!string.IsNullOrEmpty(separator))
                DoubleConverter.Converter.DecimalSeparator = separator;
        }
    }
}
