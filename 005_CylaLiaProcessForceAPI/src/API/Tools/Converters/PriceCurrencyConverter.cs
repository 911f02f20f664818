using System;
using System.Globalization;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools.Converters;

namespace CylaLia.ProcessForce.API.Tools.Converters
{
    /// <summary>
    /// A price with its currency as the order recommendation grid holds it in one text column
    /// ("UnitPrice", "AftDisCur", line total): "amount currency", e.g. "12.5 EUR". Read back into
    /// the amount (Price) and the currency (CurrencyCode; the company's local currency where the
    /// text names none), and written again as the grid shows it (ConvertedValue: the amount with the
    /// company's price decimals and the client's decimal separator, a space, the currency), which
    /// this converter reads back in turn when the user edits the cell.
    /// </summary>
    public class PriceCurrencyConverter
    {
        private readonly string token;
        private readonly string value;

        public PriceCurrencyConverter(string token, string value)
        {
            this.token = token;
            this.value = value;
        }

        public double Price { get; private set; }

        public string CurrencyCode { get; private set; }

        public string ConvertedValue { get; private set; }

        /// <summary>
        /// Splits the text into amount and currency. typed: the text is the grid's cell as the user
        /// left it (the client's number format, which ConvertedValue also has); otherwise a number the
        /// code formatted (invariant, as the data transferer writes it). False, with the text kept as
        /// ConvertedValue, where the amount is no number.
        /// </summary>
        public bool Convert(bool typed = true)
        {
            StaticPriceCurrencyConverter.EnsureConfiguration(token);
            string text = (value ?? string.Empty).Trim();
            string amount = text;
            string currency = StaticPriceCurrencyConverter.LocalCurrency;
            int space = text.LastIndexOf(' ');
            if (space > 0 && !char.IsDigit(text[text.Length - 1]))
            {
                amount = text.Substring(0, space).Trim();
                currency = text.Substring(space + 1);
            }
            CurrencyCode = currency;
            ConvertedValue = text;

            double price;
            try
            {
                price = typed
                    ? DoubleConverter.Converter.ConvertFromUI(amount)
                    : double.Parse(amount, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                Price = 0;
                return false;
            }

            Price = price;
            ConvertedValue = price.ToString("F" + StaticPriceCurrencyConverter.PriceDecimals, CultureInfo.InvariantCulture)
                .Replace(".", DoubleConverter.Converter.DecimalSeparator) + " " + currency;
            return true;
        }
    }

    /// <summary>The result of one conversion (see <see cref="PriceCurrencyConverter"/>).</summary>
    public class PriceConversionData
    {
        public bool Success { get; set; }

        public double Price { get; set; }

        public string CurrencyCode { get; set; }

        public string ConvertedValue { get; set; }
    }

    /// <summary>
    /// The converter for numbers the code formats, with the company's local currency and price
    /// decimals (OADM) read once and again on RefreshConfiguration (the data transfer calls it
    /// before each run).
    /// </summary>
    public static class StaticPriceCurrencyConverter
    {
        private static bool loaded;

        internal static string LocalCurrency { get; private set; } = string.Empty;

        internal static int PriceDecimals { get; private set; } = 2;

        public static void RefreshConfiguration(string token)
        {
            LocalCurrency = QueryManager.ExecuteSimpleQuery<string>(token, "OADM", "MainCurncy") ?? string.Empty;
            PriceDecimals = QueryManager.ExecuteSimpleQuery<int>(token, "OADM", "PriceDec");
            loaded = true;
        }

        internal static void EnsureConfiguration(string token)
        {
            if (!loaded)
                RefreshConfiguration(token);
        }

        public static PriceConversionData Convert(string token, string value)
        {
            var converter = new PriceCurrencyConverter(token, value);
            bool success = converter.Convert(false);
            return new PriceConversionData
            {
                Success = success,
                Price = converter.Price,
                CurrencyCode = converter.CurrencyCode,
                ConvertedValue = converter.ConvertedValue
            };
        }
    }
}
