// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// Numbers between text and double: as the client shows them (its decimal separator), as its
// data sources and XML hold them (a dot), and as typed.

using System;
using System.Globalization;

namespace CylaLia.Core.UI.Tools.Converters
{
    public partial class DoubleConverter
    {
        private static readonly DoubleConverter converter = new DoubleConverter();

        public static DoubleConverter Converter => converter;

        /// <summary>The client's decimal separator (the culture's unless set).</summary>
        public string DecimalSeparator { get; set; } = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        /// <summary>Text from a data source (dot as separator); empty is 0.</summary>
        public double Convert(string value)
        {
            return ConvertFromXML(value);
        }

        public double ConvertFromXML(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0;
            return double.Parse(value.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public double ConvertFromXML(object value)
        {
            return value is double d ? d : ConvertFromXML(System.Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>Text as the client shows it; either separator is taken.</summary>
        public double ConvertFromUI(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return 0;
            string text = value.Trim().Replace(" ", string.Empty);
            if (DecimalSeparator != ".") text = text.Replace(".", string.Empty).Replace(DecimalSeparator, ".");
            else text = text.Replace(",", string.Empty);
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public string ConvertToUI(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture).Replace(".", DecimalSeparator);
        }

        /// <summary>A number as a data source takes it (dot as separator).</summary>
        public string ConvertToUIDot(double value)
        {
            return value.ToString("0.######", CultureInfo.InvariantCulture);
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: a
// number as a user data source's ValueEx takes it (dot as separator), as the pick order's bin
// allocation screen writes its quantities (DoubleConverter.Convert is the
// pick receipt's, in DoubleConverter.cs).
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

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
namespace CylaLia.Core.UI.Tools.Converters
{
    public partial class DoubleConverter
    {
        /// <summary>A number as a data table's text cell takes it (dot as separator), as the pick receipt's batch selector writes a bin quantity.</summary>
        public string Convert(double value)
        {
            return ConvertToUIDot(value);
        }
    }
}
