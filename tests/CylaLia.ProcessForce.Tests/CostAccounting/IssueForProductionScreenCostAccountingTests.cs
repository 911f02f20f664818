// The client's issue for production (form type 65213, an inventory document of object type 60), added from the client's
// menu with a line under a distribution rule of the cost accounting dimension: part 003 splits its journal entry onto
// the rule's cost centres.
using CylaLia.ProcessForce.Tests.API;
using SAPbobsCOM;
using Xunit;

namespace CylaLia.ProcessForce.Tests.CostAccounting
{
    public class IssueForProductionScreenCostAccountingTests
    {
        [Fact]
        public void AnIssueForProductionAddedOnItsScreenIsPostedOntoTheCentres()
        {
            Company company = FreshDatabase.MakeWithUserFields("sbo_test_ca_issueforproduction", new[] { "OJDT", "JDT1", "OPRC", "IGE1", "OUSR" }, "Configuration");
            try
            {
                var rs = (Recordset)company.GetBusinessObject(BoObjectTypes.BoRecordset);
                foreach (string sql in new[]
                {
                    "INSERT INTO \"OACT\" (\"AcctCode\") VALUES ('1400'), ('5000'), ('5100'), ('5200'), ('4900')",
                    "UPDATE \"OITB\" SET \"BalInvntAc\" = '1400', \"ExpensesAc\" = '5000'",
                    "INSERT INTO \"OWHS\" (\"WhsCode\") VALUES ('01')",
                    "INSERT INTO \"OITM\" (\"ItemCode\", \"OnHand\") VALUES ('RM1', 100)",
                    "INSERT INTO \"OITW\" (\"ItemCode\", \"WhsCode\", \"OnHand\", \"AvgPrice\") VALUES ('RM1', '01', 100, 5)",
                    "INSERT INTO \"@DORBEFEN_CONFIG\" (\"Code\", \"Name\") SELECT '1', '1' WHERE NOT EXISTS (SELECT 1 FROM \"@DORBEFEN_CONFIG\")",
                    "UPDATE \"@DORBEFEN_CONFIG\" SET \"U_CADimId\" = 1, \"U_DfltProd\" = 'Y'",
                    "INSERT INTO \"OPRC\" (\"PrcCode\", \"U_CT_Acct5\", \"U_CT_ContrAcct\") VALUES ('P1', '5100', '4900'), ('P2', '5200', '4900')",
                    "INSERT INTO \"OOCR\" (\"OcrCode\", \"OcrTotal\") VALUES ('CA1', 100)",
                    "INSERT INTO \"OCR1\" (\"OcrCode\", \"PrcCode\", \"PrcAmount\") VALUES ('CA1', 'P1', 60), ('CA1', 'P2', 40)",
                })
                    rs.DoQuery(sql);
                var user = new ClientUser();
                // The production menus as the add-on sets them when a session starts on this database (standard production on).
                System.Reflection.Assembly.Load("CylaLia.ProcessForce.UI").GetType("CylaLia.ProcessForce.UI.Events.Helpers.SapMenuInitializer")
                    .GetMethod("SetProductionMenu", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, null);
                user.Do("menu", "4371");
                string issue = user.Form("65213").UniqueID;
                user.Do("rclick", issue, "13");
                user.Do("menu", "1292");
                user.Do("cell", issue, "13", "1", "1", "RM1");
                user.Do("cell", issue, "13", "9", "1", "4");
                user.Do("cell", issue, "13", "15", "1", "01");
                user.Do("cell", issue, "13", "OcrCode", "1", "CA1");
                user.Do("press", issue, "1");

                // Part 003's entry of the issue's 20: 60 % to P1's account, 40 % to P2's, against the contra account.
                Assert.Equal("60 1 Y 4900 -20 5100 12 5200 8", ClientUser.Rows(company, "SELECT H.\"U_TransType\", H.\"U_BaseRef\", H.\"U_IsCA\" FROM \"OJDT\" H WHERE H.\"U_IsCA\" = 'Y'") + " " +
                    ClientUser.Rows(company, "SELECT \"Account\", CAST(SUM(\"Debit\" - \"Credit\") AS integer) FROM \"JDT1\" L JOIN \"OJDT\" H ON H.\"TransId\" = L.\"TransId\" " +
                    "WHERE H.\"U_IsCA\" = 'Y' GROUP BY \"Account\" ORDER BY \"Account\"").Replace(" | ", " "));
            }
            finally
            {
                company.Disconnect();
            }
        }
    }
}
