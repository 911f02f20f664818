// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: a
// number as a user data source's ValueEx takes it (dot as separator), as the pick order's bin
// allocation screen writes its quantities (DoubleConverter.Convert is the
// pick receipt's, in Requested.s23receipt.DoubleConverter.cs).
namespace CylaLia.Core.UI.Tools.Converters
{
    public static class DoubleValueExExtensions
    {
        public static string ToValueEx(this double value)
        {
            return DoubleConverter.Converter.ConvertToUIDot(value);
        }
    }
}
