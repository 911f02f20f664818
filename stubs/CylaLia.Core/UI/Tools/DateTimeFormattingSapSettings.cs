// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo: the
// company's date and time display settings (OADM.DateFormat, DateSep, TimeFormat). dateFormat is a
// .NET format with '-' between its parts (callers put dateSeparator in its place); timeFormat is
// "HH:mm" for a 24-hour clock and "hh:mmtt" for a 12-hour one.
using System;
using System.Globalization;
using CylaLia.Core.DI.Database;

namespace CylaLia.Core.UI.Tools
{
    public partial class DateTimeFormattingSapSettings
    {
        public string dateFormat { get; set; }

        public string dateSeparator { get; set; }

        public string timeFormat { get; set; }

        public bool h24 { get; set; }

        /// <summary>The settings of the company the client is connected to.</summary>
        public DateTimeFormattingSapSettings()
        {
            string format = "3", separator = "/", time = "0";
            using (var rs = new CTRecordset())
            {
                rs.DoQuery("SELECT \"DateFormat\", \"DateSep\", \"TimeFormat\" FROM \"OADM\" ORDER BY \"Code\"");
                if (rs.RecordCount > 0)
                {
                    format = Convert.ToString(rs.Fields.Item("DateFormat").Value);
                    separator = Convert.ToString(rs.Fields.Item("DateSep").Value);
                    time = Convert.ToString(rs.Fields.Item("TimeFormat").Value);
                }
            }
            switch (format)
            {
                case "0": dateFormat = "dd-MM-yy"; break;
                case "1": dateFormat = "dd-MM-yyyy"; break;
                case "2": dateFormat = "MM-dd-yy"; break;
                case "4": dateFormat = "yyyy-MM-dd"; break;
                case "5": dateFormat = "dd-MMMM-yyyy"; break;
                case "6": dateFormat = "yy-MM-dd"; break;
                default: dateFormat = "MM-dd-yyyy"; break;
            }
            dateSeparator = string.IsNullOrEmpty(separator) ? "/" : separator;
            h24 = time != "1";
            timeFormat = h24 ? "HH:mm" : "hh:mmtt";
        }

        public static DateTimeFormattingSapSettings InitializeFromUIConnection()
        {
            return new DateTimeFormattingSapSettings();
        }
    }
}
