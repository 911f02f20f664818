/*
 * Parses the data table XML, visits every Cell element at any depth, and empties the Value of each
 * cell whose ColumnUid is in the given list and whose trimmed text parses in one of the fixed
 * invariant formats as a year before 1899. The rewritten, unindented XML replaces the caller's
 * string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.API.UI
{
    /// <summary>Edits of the client's data table XML (DataTable/Rows/Row/Cells/Cell(ColumnUid, Value)).</summary>
    public static class XmlHelper
    {
        private static readonly string[] DateFormats = { "yyyyMMdd", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyyMMddHHmmss" };

        /// <summary>
        /// Empties the values of the columns given that hold a date of a year before 1899.
        /// </summary>
        public static void RemoveDatesBelow1899(ref string xml, List<string> columns)
        {
            if (string.IsNullOrEmpty(xml) || columns == null || columns.Count == 0)
                return;
            var root = XElement.Parse(xml);
            foreach (var cell in root.Descendants("Cell"))
            {
                var uid = (string)cell.Element("ColumnUid");
                var value = cell.Element("Value");
                if (value == null || !columns.Contains(uid))
                    continue;
                DateTime date;
                // Example: "18981231" matches yyyyMMdd with year 1898, so it is emptied;
                // "18990101" is kept, as is any text that matches no format.
                if (DateTime.TryParseExact(value.Value.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                    && date.Year < 1899)
                {
                    value.Value = string.Empty;
                }
            }
            xml = root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
