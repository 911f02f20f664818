// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo:
// a value written into query text as a SQL literal (the callers place it after "=" in the WHERE
// clause of the text they build): numbers as they are, text quoted with its quotes doubled.
using System;
using System.Globalization;

namespace CylaLia.Core.DI.Database
{
    public static class Parameters
    {
        public static string ParseParameter(object value)
        {
            if (value == null)
                return "NULL";
            if (value is int || value is long || value is short || value is decimal || value is double || value is float)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }
    }
}
