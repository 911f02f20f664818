/*
 * Holds one connection's configuration values and the company's date and time formats. The listed
 * fields are read together into a dictionary on the first getter call and again on each
 * UpdateConfiguration. The license server setters write their column straight to the table and
 * patch the cached dictionary. The date and time formats are read from the company settings once
 * and cached for the object's lifetime.
 */
using System.Collections.Generic;
using CylaLia.Core.DI.Database;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>
    /// The configuration record of one connection, read on first use and again on
    /// UpdateConfiguration (after it is saved).
    /// </summary>
    public partial class ProcessForceConfiguration
    {
        /// <summary>
        /// A getter over a column missing from this list reads empty text, because Read only fills
        /// the listed fields.
        /// </summary>
        private static readonly string[] Fields =
        {
            "U_LicServer", "U_LicSerPort", "U_DflMatExpr", "U_DflCoPExpr", "U_DflScrExpr", "U_DflPhaExpr",
            "U_Dflt_YieldFormula", "U_Dflt_IYieldFormula", "U_Dflt_CYieldFormula", "U_Dflt_SYieldFormula"
        };

        private readonly string token;
        private Dictionary<string, object> values;

        public ProcessForceConfiguration(string token)
        {
            this.token = token;
        }

        public void UpdateConfiguration()
        {
            values = ConfigurationRow.Read(token, Fields);
        }

        private string Text(string field)
        {
            // The first getter call runs the query, and values stays cached until
            // UpdateConfiguration replaces it.
            if (values == null)
            {
                UpdateConfiguration();
            }
            return ConfigurationRow.Text(values, field);
        }

        public string LicenseServerAddress { get { return Text("U_LicServer"); } set { Write("U_LicServer", value); } }
        public string LicenseServerPort { get { return Text("U_LicSerPort"); } set { Write("U_LicSerPort", value); } }
        public string ItemsFormula { get { return Text("U_DflMatExpr"); } }
        public string CoproductsFormula { get { return Text("U_DflCoPExpr"); } }
        public string ScrapFormula { get { return Text("U_DflScrExpr"); } }
        public string PhantomsFormula { get { return Text("U_DflPhaExpr"); } }
        public string Dflt_YieldFormula { get { return Text("U_Dflt_YieldFormula"); } }
        public string Dflt_ItemYieldFormula { get { return Text("U_Dflt_IYieldFormula"); } }
        public string Dflt_CoproductYieldFormula { get { return Text("U_Dflt_CYieldFormula"); } }
        public string Dflt_ScrapYieldFormula { get { return Text("U_Dflt_SYieldFormula"); } }

        /// <summary>The company's time format (OADM.TimeFormat: 0 = 24 hours, 1 = 12 hours) as a .NET format.</summary>
        public string TimeFormat
        {
            get { return CompanyFormats()[1]; }
        }

        /// <summary>The company's date format (OADM.DateFormat, DateSep) and time format, as one .NET format.</summary>
        public string DateTimeFomrat
        {
            get
            {
                string[] formats = CompanyFormats();
                return formats[0] + " " + formats[1];
            }
        }

        private string[] companyFormats;

        /// <summary>Date and time formats of the company's settings, read once per connection.</summary>
        private string[] CompanyFormats()
        {
            if (companyFormats != null)
            {
                return companyFormats;
            }
            // These defaults apply when OADM returns no row: "3" matches no case and falls to the
            // default branch, giving MM/dd/yyyy with a slash and 24-hour time.
            string dateFormat = "3", separator = "/", timeFormat = "0";
            using (var rs = new CylaLia.Core.DI.Database.CTRecordset(token))
            {
                rs.DoQuery("SELECT \"DateFormat\", \"DateSep\", \"TimeFormat\" FROM \"OADM\"");
                if (rs.RecordCount > 0)
                {
                    dateFormat = System.Convert.ToString(rs.Fields.Item("DateFormat").Value);
                    separator = System.Convert.ToString(rs.Fields.Item("DateSep").Value);
                    timeFormat = System.Convert.ToString(rs.Fields.Item("TimeFormat").Value);
                }
            }
            string date;
            switch (dateFormat)
            {
                case "0": date = "dd/MM/yy"; break;
                case "1": date = "dd/MM/yyyy"; break;
                case "2": date = "MM/dd/yy"; break;
                case "4": date = "yyyy/MM/dd"; break;
                case "5": date = "dd/MMMM/yyyy"; break;
                case "6": date = "yy/MM/dd"; break;
                default: date = "MM/dd/yyyy"; break;
            }
            // Each slash becomes the company's separator in single quotes, so .NET writes it
            // literally; for example, dd/MM/yyyy with "." becomes dd'.'MM'.'yyyy. An empty
            // separator keeps the slash, still quoted.
            date = date.Replace("/", "'" + (string.IsNullOrEmpty(separator) ? "/" : separator) + "'");
            // Index 0 is the date and index 1 is the time; TimeFormat "1" gives the 12-hour
            // pattern with AM/PM, and any other value gives 24-hour time.
            companyFormats = new[] { date, timeFormat == "1" ? "hh:mm tt" : "HH:mm" };
            return companyFormats;
        }
    }
}

namespace CylaLia.ProcessForce.API.Configuration
{
    public partial class ProcessForceConfiguration
    {
        /// <summary>Writes one field of the configuration record; UpdateConfiguration then reads it back.</summary>
        private void Write(string field, string value)
        {
            using (CTRecordset rs = QueryManager.CreateRecordset(token))
            {
                // The statement has no WHERE clause, so it sets the field on each row of the
                // table; the value goes in as a parameter.
                rs.DoQuery("UPDATE \"" + ConfigurationRow.Table + "\" SET \"" + field + "\" = @p0", value);
            }
            // Patching the cache keeps the getters consistent without a re-read; when nothing has
            // been read yet, the next getter call loads the new value from the table.
            if (values != null)
            {
                values[field] = value;
            }
        }
    }
}
