using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace CylaLia.ProcessForce.API.Documents.SerialTemplate
{
    /// <summary>
    /// Checks of the template's three number patterns (distribution, lot and manufacturer serial
    /// numbers), as the template screen's validate buttons ask for them: a pattern is valid when it
    /// is not empty, names no placeholder but those the screen offers, and, when it holds %Date%,
    /// its date format gives a date text.
    /// </summary>
    public partial class SerialTemplate
    {
        private static readonly string[] Placeholders = { "%Date%", "%Counter%", "%ItemCode%", "%Classification%", "%MORDN%", "%PORDN%" };

        public bool ValidateDistFormula()
        {
            return ValidateFormula("U_DistTempl", "U_DistDtFr");
        }

        public bool ValidateLotFormula()
        {
            return ValidateFormula("U_LotTempl", "U_LotDtFrmt");
        }

        public bool ValidateMnfFormula()
        {
            return ValidateFormula("U_MnfTempl", "U_MnfDtFr");
        }

        private bool ValidateFormula(string templateField, string dateFormatField)
        {
            string template = Convert.ToString(FieldDictionary[templateField].Value);
            if (string.IsNullOrWhiteSpace(template))
            {
                return false;
            }
            foreach (Match placeholder in Regex.Matches(template, "%[^%]*%"))
            {
                if (Array.IndexOf(Placeholders, placeholder.Value) < 0)
                {
                    return false;
                }
            }
            if (template.Contains("%Date%"))
            {
                string format = Convert.ToString(FieldDictionary[dateFormatField].Value);
                try
                {
                    return !string.IsNullOrWhiteSpace(format) && DateTime.Today.ToString(format.Trim(), CultureInfo.InvariantCulture).Length > 0;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
