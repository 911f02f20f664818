using System.Collections.Generic;

namespace CylaLia.ProcessForce.API.Configuration
{
    /// <summary>
    /// The configuration record of one connection, read on first use and again on
    /// UpdateConfiguration (after it is saved).
    /// </summary>
    public class ProcessForceConfiguration
    {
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
            if (values == null)
            {
                UpdateConfiguration();
            }
            return ConfigurationRow.Text(values, field);
        }

        public string LicenseServerAddress { get { return Text("U_LicServer"); } }
        public string LicenseServerPort { get { return Text("U_LicSerPort"); } }
        public string ItemsFormula { get { return Text("U_DflMatExpr"); } }
        public string CoproductsFormula { get { return Text("U_DflCoPExpr"); } }
        public string ScrapFormula { get { return Text("U_DflScrExpr"); } }
        public string PhantomsFormula { get { return Text("U_DflPhaExpr"); } }
        public string Dflt_YieldFormula { get { return Text("U_Dflt_YieldFormula"); } }
        public string Dflt_ItemYieldFormula { get { return Text("U_Dflt_IYieldFormula"); } }
        public string Dflt_CoproductYieldFormula { get { return Text("U_Dflt_CYieldFormula"); } }
        public string Dflt_ScrapYieldFormula { get { return Text("U_Dflt_SYieldFormula"); } }
    }
}
